// Stand-in for Xceed.Words.NET's DocX (Xceed's Word library; the package is not served), with the
// members EstadoMorosoManager calls, on top of DocumentFormat.OpenXml. A document is kept in
// memory and written to its file name by Save:
// - Create(file, Document) starts an empty document; Load(file) reads an existing .docx.
// - InsertDocument(other) appends the other document's body (its paragraphs and tables, with the
//   images they show, and its styles and numbering when this document has none yet).
// - ReplaceText(old, new) replaces every occurrence inside a paragraph, also when Word split the
//   text over several runs (the new text takes the formatting of the run where the old one began).
// - InsertSectionPageBreak() ends the section there, so what follows starts on a new page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Blip = DocumentFormat.OpenXml.Drawing.Blip;

namespace Xceed.Words.NET
{
    public enum DocumentTypes { Document }

    public class DocX : IDisposable
    {
        private readonly string fileName;
        private readonly MemoryStream memoria;
        private readonly WordprocessingDocument documento;

        private DocX(string fileName, MemoryStream memoria, WordprocessingDocument documento)
        {
            this.fileName = fileName;
            this.memoria = memoria;
            this.documento = documento;
        }

        private Body Cuerpo { get { return documento.MainDocumentPart.Document.Body; } }

        public static DocX Create(string filename, DocumentTypes documentType)
        {
            MemoryStream memoria = new MemoryStream();
            WordprocessingDocument doc = WordprocessingDocument.Create(memoria, WordprocessingDocumentType.Document);
            doc.AddMainDocumentPart().Document = new Document(new Body());
            return new DocX(filename, memoria, doc);
        }

        public static DocX Load(string filename)
        {
            MemoryStream memoria = new MemoryStream(File.ReadAllBytes(filename));
            return new DocX(filename, memoria, WordprocessingDocument.Open(memoria, true));
        }

        public void InsertDocument(DocX remote_document)
        {
            MainDocumentPart destino = documento.MainDocumentPart;
            MainDocumentPart origen = remote_document.documento.MainDocumentPart;
            if (destino.StyleDefinitionsPart == null && origen.StyleDefinitionsPart != null)
                destino.AddNewPart<StyleDefinitionsPart>().Styles = (Styles)origen.StyleDefinitionsPart.Styles.CloneNode(true);
            if (destino.NumberingDefinitionsPart == null && origen.NumberingDefinitionsPart != null)
                destino.AddNewPart<NumberingDefinitionsPart>().Numbering = (Numbering)origen.NumberingDefinitionsPart.Numbering.CloneNode(true);

            SectionProperties seccionOrigen = remote_document.Cuerpo.Elements<SectionProperties>().LastOrDefault();
            if (seccionOrigen != null && !Cuerpo.Elements<SectionProperties>().Any())
                Cuerpo.Append(SinCabeceras(seccionOrigen));

            foreach (OpenXmlElement elemento in remote_document.Cuerpo.ChildElements)
            {
                if (elemento is SectionProperties)
                    continue;
                OpenXmlElement copia = elemento.CloneNode(true);
                foreach (Blip blip in copia.Descendants<Blip>())
                {
                    if (blip.Embed == null)
                        continue;
                    ImagePart imagen = (ImagePart)origen.GetPartById(blip.Embed.Value);
                    ImagePart nueva = destino.AddImagePart(imagen.ContentType);
                    using (Stream datos = imagen.GetStream())
                        nueva.FeedData(datos);
                    blip.Embed = destino.GetIdOfPart(nueva);
                }
                Agregar(copia);
            }
        }

        public void ReplaceText(string searchValue, string newValue)
        {
            foreach (Paragraph parrafo in Cuerpo.Descendants<Paragraph>())
            {
                int desde = 0;
                while (true)
                {
                    List<Text> textos = parrafo.Descendants<Text>().ToList();
                    string completo = string.Concat(textos.Select(t => t.Text));
                    int inicio = completo.IndexOf(searchValue, desde, StringComparison.Ordinal);
                    if (inicio < 0)
                        break;
                    int fin = inicio + searchValue.Length;
                    int posicion = 0;
                    bool puesto = false;
                    foreach (Text texto in textos)
                    {
                        int largo = texto.Text.Length;
                        int a = Math.Max(inicio, posicion) - posicion;
                        int b = Math.Min(fin, posicion + largo) - posicion;
                        if (a < b)
                        {
                            texto.Text = texto.Text.Substring(0, a) + (puesto ? "" : newValue) + texto.Text.Substring(b);
                            texto.Space = SpaceProcessingModeValues.Preserve;
                            puesto = true;
                        }
                        posicion += largo;
                    }
                    desde = inicio + (newValue ?? "").Length;
                }
            }
        }

        public void InsertSectionPageBreak()
        {
            SectionProperties seccion = Cuerpo.Elements<SectionProperties>().LastOrDefault();
            if (seccion != null)
                Agregar(new Paragraph(new ParagraphProperties(SinCabeceras(seccion))));
            else
                Agregar(new Paragraph(new Run(new Break { Type = BreakValues.Page })));
        }

        public void Save()
        {
            documento.MainDocumentPart.Document.Save();
            documento.Clone(fileName).Dispose();
        }

        public void Dispose()
        {
            documento.Dispose();
            memoria.Dispose();
        }

        // Body content goes before the body's own section properties, which must stay last.
        private void Agregar(OpenXmlElement elemento)
        {
            SectionProperties seccion = Cuerpo.Elements<SectionProperties>().LastOrDefault();
            if (seccion != null)
                Cuerpo.InsertBefore(elemento, seccion);
            else
                Cuerpo.Append(elemento);
        }

        // Page layout only: header and footer parts are not carried over, so their references go.
        private static SectionProperties SinCabeceras(SectionProperties seccion)
        {
            SectionProperties copia = (SectionProperties)seccion.CloneNode(true);
            foreach (OpenXmlElement referencia in copia.Elements<HeaderReference>().Cast<OpenXmlElement>()
                         .Concat(copia.Elements<FooterReference>()).ToList())
                referencia.Remove();
            return copia;
        }
    }
}

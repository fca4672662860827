using System;

namespace QUAVALIO
{
    /// <summary>
    /// Derives from MarshalByRefObject so remote clients call it through a proxy.
    /// </summary>
    [System.Runtime.Remoting.Metadata.SoapTypeAttribute(XmlNamespace = "uri:LecturaTomaManager")]
    public class LecturaTomaManager : MarshalByRefObject
    {

        public LecturaTomaManager()
        {
        }


        /*recupera la lectura con el id que se pasa como parámetro si no existe genera un incidente*/
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:LecturaTomaManager/LoadLecturaToma")]
        public Object LoadLecturaToma(int? id)
        {
            LecturaToma lectura = new LecturaToma();
            // Returns either the reading or the error object, so callers must check the type.
            if (lectura.LoadLecturaToma(id))
                return lectura as Object;
            else
                return (lectura as CapaNegocioBase).GetError();
        }

        /*función para actualizar una lectura, si no existen devolvería un incidente */
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:LecturaTomaManager/UpdateLecturaToma")]
        public Object UpdateLecturaToma(int id_lectura, int id_contador, string Fecha, string Lectura)
        {
            LecturaToma lectura = new LecturaToma();
            if (lectura.LoadLecturaToma(id_lectura))
            {
                // Loading first means the fields not given keep the stored values when saved.
                lectura = InsertarSet(lectura, id_contador, Fecha, Lectura);//inserta los datos en el objeto
                if (lectura.SaveLecturaToma())
                    return lectura as Object;
            }
            // Reached both when the load fails and when the save fails, so the caller always gets
            // the error of whichever step failed.
            return (lectura as CapaNegocioBase).GetError();
        }

        /*elimina una lectura dependiendo del id que se pasa como parámetro */
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:LecturaTomaManager/DeleteLecturaToma")]
        public Boolean DeleteLecturaToma(Int32 id)
        {
            LecturaToma lectura = new LecturaToma();
            if (lectura.LoadLecturaToma(id))
                return lectura.DeleteLecturaToma();
            // A reading that cannot be loaded gives false, just like a delete that fails, so the
            // caller cannot tell the two apart.
            return false;
        }

        /*función para guardar una lectura */
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction = "uri:LecturaTomaManager/SaveLecturaToma")]
        public Object SaveLecturaToma(int id_contador, string Fecha, string Lectura)
        {
            LecturaToma lectura= new LecturaToma();
            lectura = InsertarSet(lectura, id_contador, Fecha, Lectura);//INSERTA LOS DATOS EN EL OBJETO
            if (lectura.SaveLecturaToma())
                return lectura as Object;
            else
                return (lectura as CapaNegocioBase).GetError();
        }

        /*funciónp para inserat los distintos campos en el objeto Lectura que recibe*/
        private LecturaToma InsertarSet(LecturaToma lectura, int id_contador, string Fecha, string Lectura)
        {
            lectura.SetContadorToma(id_contador);
            // An empty string leaves the existing value untouched, so an update can change only
            // some fields. A null string throws here, and malformed text throws from Parse, not as
            // a business error.
            if (Fecha.Length > 0)
                lectura.SetFecha(DateTime.Parse(Fecha));
            if (Lectura.Length> 0)
                lectura.SetLecturaContador(int.Parse(Lectura));
            return lectura;

        }

    }
}

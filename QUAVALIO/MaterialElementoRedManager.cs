using System;
using System.Collections.Generic;

namespace QUAVALIO
{
    using System.Runtime.Remoting.Metadata;
    //
    // Summary:
    //     Defines camps and methods used to handle and consult the web services for the
    //     entity MaterialElementoRed.
    [SoapType(XmlNamespace = "uri:MaterialElementoRedManager")]
    public class MaterialElementoRedManager : MarshalByRefObject
    {
        //
        // Summary:
        //     Default constructor.
        public MaterialElementoRedManager() { }

        //
        // Summary:
        //     Gets the MaterialElementoRed that matches the given ID.
        //
        // Parameters:
        //   id:
        //     MaterialElementoRed ID to get.
        //
        // Returns:
        //     The MaterialElementoRed.
        [SoapMethod(SoapAction = "uri:MaterialElementoRedManager/LoadMaterialElementoRedById")]
        public object LoadMaterialElementoRedById(int? id)
        {
            var obj = new MaterialElementoRed();
            return obj.LoadMaterialElementoRed(id) ? (object)obj : (object)obj.GetError();
        }

        //
        // Summary:
        //     Gets the MaterialElementoRed that matches the given name.
        //
        // Parameters:
        //   nombre:
        //     MaterialElementoRed name to get.
        //
        // Returns:
        //     The MaterialElementoRed.
        [SoapMethod(SoapAction = "uri:MaterialElementoRedManager/LoadMaterialElementoRedByNombre")]
        public object LoadMaterialElementoRedByNombre(string nombre)
        {
            var obj = new MaterialElementoRed();
            return obj.LoadMaterialElementoRed(nombre) ? (object)obj : (object)obj.GetError();
        }

        //
        // Summary:
        //     Saves a new MaterialElementoRed with the given details.
        //
        // Parameters:
        //   nombre:
        //     Name to set.
        //
        //   descripcion:
        //     Description to set.
        //
        // Returns:
        //     The MaterialElementoRed.
        [SoapMethod(SoapAction = "uri:MaterialElementoRedManager/SaveMaterialElementoRed")]
        public object SaveMaterialElementoRed(string nombre, string descripcion)
        {
            var obj = new MaterialElementoRed();
            if (obj.SetNombre(nombre) && obj.SetDescripcion(descripcion)
                && obj.SaveMaterialElementoRed())
            {
                return obj;
            }

            return obj.GetError();
        }

        //
        // Summary:
        //     Updates a MaterialElementoRed with the given details.
        //
        // Parameters:
        //   id:
        //     ID to use for the update.
        //
        //   nombre:
        //     Name to set.
        //
        //   descripcion:
        //     Description to set.
        //
        // Returns:
        //     The MaterialElementoRed.
        [SoapMethod(SoapAction = "uri:MaterialElementoRedManager/UpdateMaterialElementoRed")]
        public object UpdateMaterialElementoRed(int? id, string nombre, string descripcion)
        {
            var obj = new MaterialElementoRed();
            if (obj.SetId(id) && obj.SetNombre(nombre) && obj.SetDescripcion(descripcion)
                && obj.SaveMaterialElementoRed())
            {
                return obj;
            }

            return obj.GetError();
        }

        //
        // Summary:
        //     Deletes the MaterialElementoRed that matches the given ID.
        //
        // Parameters:
        //   id:
        //     MaterialElementoRed ID to delete.
        //
        // Returns:
        //     True if the MaterialElementoRed is deleted.
        [SoapMethod(SoapAction = "uri:MaterialElementoRedManager/DeleteMaterialElementoRed")]
        public bool DeleteMaterialElementoRed(int? id)
        {
            var obj = new MaterialElementoRed();
            return obj.SetId(id) && obj.DeleteMaterialElementoRed();
        }

        //
        // Summary:
        //     Get the list of MaterialElementoRed filtered with the given where clause.
        //
        // Parameters:
        //   where:
        //     Where clause to use, empty string to not use.
        //
        // Returns:
        //     List of resulting MaterialElementoRed.
        [SoapMethod(SoapAction = "uri:MaterialElementoRedManager/GetLista")]
        public MaterialElementoRed[] GetLista(string where)
        {
            var lista = new ListaMaterialElementoRed();
            if (where.Length > 0)
                lista.SetWhere(where);
            lista.EjecutaSelect();
            var valores = lista.LoadMaterialElementoRed();
            return valores;
        }
    }
}

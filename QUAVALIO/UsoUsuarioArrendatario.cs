/*
 * Extends UsoUsuario with its own pair of table names and custom ISerializable support. Five id
 * and date fields are written under string keys, along with an "Activo" flag taken from
 * GetEstadoUsuario. The deserialization constructor chains to the parameterless one first, so the
 * table names are set before the fields are restored.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using log4net.Core;
using log4net;

namespace QUAVALIO
{
    [Serializable]
    public class UsoUsuarioArrendatario : UsoUsuario, ISerializable
    {
        private static log4net.ILog _logger;

        static UsoUsuarioArrendatario()
        {
            _logger = LogManager.GetLogger("UsoUsuarioAgua");
        }

        public UsoUsuarioArrendatario()
            : base()
        {
            // Every instance, deserialized ones included, gets these table names through the
            // constructor chain.
            tabla_activo = "usuario_arrendatario_activo";
            tabla_datos = "rel_uso_usuario_arrendatario";
        }

        protected UsoUsuarioArrendatario(SerializationInfo info, StreamingContext context)
            : this()
        {
            // These keys must match the keys written in GetObjectData, or GetValue will not find
            // the stored values.
            A_Id_Uso = (int?)info.GetValue("Uso", typeof(int?));
            A_Id_Usuario = (int?)info.GetValue("Usuario", typeof(int?));
            A_Fecha_Alta = (DateTime?)info.GetValue("FechaAlta", typeof(DateTime?));
            A_Fecha_Baja = (DateTime?)info.GetValue("FechaBaja", typeof(DateTime?));
            A_Id = (int?)info.GetValue("Id", typeof(int?));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Uso", A_Id_Uso);
            info.AddValue("Usuario", A_Id_Usuario);
            info.AddValue("FechaAlta", A_Fecha_Alta);
            info.AddValue("FechaBaja", A_Fecha_Baja);
            info.AddValue("Id", A_Id);
            // "Activo" is only written out; the constructor above never reads it back.
            info.AddValue("Activo", this.GetEstadoUsuario());
        }

        public int? GetIdUsuarioArrendatario()
        {
            return A_Id_Usuario;
        }

        public void SetIdUsuarioArrendatario(int value)
        {
            // This takes a non-null int, so this setter cannot reset the id to null.
            A_Id_Usuario = value;
        }

        public int? GetIdUsoUsuarioArrendatario()
        {
            return A_Id_Uso;
        }

        public void SetIdUsoUsuarioArrendatario(int value)
        {
            A_Id_Uso = value;
        }

    }
}

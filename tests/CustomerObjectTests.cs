using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CustomerObject;
using Xunit;

public class CustomerObjectTests
{
    // Job S3: a Customer crosses a serialization boundary as Remoting passes it; the [NonSerialized]
    // fields of its casa and coche come back null, the rest as given.
    [Fact]
    public void S3_CustomerRoundTrip_NonSerializedFieldsComeBackNull()
    {
        var enviado = new Customer { Nombre = "Ana", Apellidos = "García Pérez", FechaNacimiento = new DateTime(1980, 5, 17) };
        var formateador = new BinaryFormatter();
        var flujo = new MemoryStream();
        formateador.Serialize(flujo, enviado);
        flujo.Position = 0;
        var recibido = (Customer)formateador.Deserialize(flujo);

        Assert.Equal(7, enviado.Casa.nombre);
        Assert.Equal("Ana", recibido.Nombre);
        Assert.Equal("García Pérez", recibido.Apellidos);
        Assert.Equal(new DateTime(1980, 5, 17), recibido.FechaNacimiento);
        Assert.NotNull(recibido.Casa);
        Assert.NotNull(recibido.Coche);
        Assert.Null(recibido.Casa.nombre);
        Assert.Null(recibido.Coche.nombre);
    }
}

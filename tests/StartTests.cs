using System.Linq;
using Xunit;

[Collection("servidor")]
public class StartTests
{
    // Job S1: the server started as the README does answers a client's first call, and the id an
    // insert returns is the row's own.
    [Fact]
    public void S1_ServerAnswersAndInsertReturnsTheRealId()
    {
        string nombre = "Valle " + System.Guid.NewGuid().ToString("N").Substring(0, 8);
        var guardado = Soap.Call("ParajeManager", "SaveParaje", nombre);
        string id = guardado.Valor("Id");
        Assert.Equal(nombre, guardado.Valor("Nombre"));
        Assert.NotEqual("0", id);
        Assert.Equal(long.Parse(id), System.Convert.ToInt64(Db.Scalar("select id from paraje where nombre = @p0", nombre)));
        Assert.Contains(nombre, Soap.Call("ParajeManager", "GetLista").Valores("Nombre"));
    }
}

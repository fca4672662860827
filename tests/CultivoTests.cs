using System;
using Xunit;

[Collection("servidor")]
public class CultivoTests
{
    // The crop as a database record, through CultivoManager: saved, loaded by id and by
    // name (any of the spellings the code matches: here all lower case), updated, deleted; a deleted
    // crop no longer loads.
    [Fact]
    public void Crop_SavedLoadedUpdatedDeleted()
    {
        string nombre = "Almendro " + (Environment.TickCount & 0xFFFFFF);
        string id = Soap.Call("CultivoManager", "SaveCultivo", nombre, "frutal", "AL1").Valor("Id");
        var cargado = Soap.Call("CultivoManager", "LoadCultivoById", int.Parse(id));
        Assert.Equal(new[] { nombre, "frutal", "AL1" }, new[] { cargado.Valor("Nombre"), cargado.Valor("Descripcion"), cargado.Valor("IdPac") });
        Assert.Equal(id, Soap.Call("CultivoManager", "LoadCultivoByNombre", nombre.ToLower()).Valor("Id"));
        Soap.Call("CultivoManager", "UpdateCultivo", int.Parse(id), nombre + "b", "leñoso", "AL2");
        Assert.Equal("AL2", Convert.ToString(Db.Scalar("select id_pac from cultivo where id = @p0", int.Parse(id))));
        Assert.Equal("true", Soap.Call("CultivoManager", "DeleteCultivo", int.Parse(id)).Valor("return"));
        Assert.Contains("Cultivo-LoadCultivo-int?-2", Soap.Call("CultivoManager", "LoadCultivoById", int.Parse(id)).Valores("item"));
    }

    // Per-irrigated-hectare charges are listed through ListaGastoHaRiego.
    [Fact]
    public void HaRiegoCharges_ListedThroughTheirList()
    {
        string nombre = "Ha riego " + (Environment.TickCount & 0xFFFFFF);
        string id = Soap.Call("GastoHaRiegoManager", "SaveGastoHaRiego", "601", nombre, "por ha", 3.5, "01/03/2024", "30/09/2024", "mediasuperior").Valor("Id");
        var lista = Soap.Call("GastoHaRiegoManager", "GetLista", "id = " + id);
        Assert.Equal(new[] { nombre, "3.5" }, new[] { lista.Valor("Nombre"), lista.Valor("Precio") });
    }
}

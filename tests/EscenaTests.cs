/*
 * Checks that the stock screen, right after the scene is built, already shows ten rows for the
 * current branch and renders the last one in its text dump.
 */
using System.Linq;
using Xunit;

public class EscenaTests : ConEscena
{
    [Fact]
    public void AlArrancarLaPantallaDeStockMuestraLasFilasDeLaSucursalActual()
    {
        var filas = Filas<FilaStock>(escena.Stock.ColumnTransform);

        Assert.Equal(10, filas.Count);
        Assert.Equal(("1", "Centro", "FA-001", "6"), (filas[0].Numero.text, filas[0].Sucursal.text, filas[0].CodIntProducto.text, filas[0].Cantidad.text));
        Assert.Contains("ColumnTransform[10] 10 | Santiago | Centro | Vitrina", escena.Mostrar(escena.Stock));
    }
}

/*
 * Unit tests of Paginacion alone, without scene or server: page count, clamping of the starting
 * and current page, rejection of missing pages and the item range of a partial last page.
 */
using Xunit;

public class PaginacionTests
{
    [Fact]
    public void CuentaPaginasYAjustaLaPaginaInicial()
    {
        // 25 items at 10 per page gives 3 pages; asking for page 9 clamps to 3, and with no items
        // the page is 1.
        var paginacion = new Paginacion(25, 10, 9);

        Assert.Equal(3, paginacion.TotalPaginas);
        Assert.Equal(3, paginacion.PaginaActual);
        Assert.True(paginacion.EsUltimaPagina());
        Assert.Equal(1, new Paginacion(0, 10, 5).PaginaActual);
    }

    [Fact]
    public void NoPasaDeLaPrimeraNiDeLaUltima()
    {
        var paginacion = new Paginacion(25, 10);
        // Going back from page 1, or forward past page 3, leaves the page unchanged.
        paginacion.PaginaAnterior();
        Assert.True(paginacion.EsPrimeraPagina());

        paginacion.SiguientePagina();
        paginacion.SiguientePagina();
        paginacion.SiguientePagina();
        Assert.Equal(3, paginacion.PaginaActual);
    }

    [Fact]
    public void IrAPaginaRechazaLasQueNoExisten()
    {
        var paginacion = new Paginacion(25, 10);

        // Only pages 1 to 3 exist; 0 and 4 return false.
        Assert.False(paginacion.IrAPagina(0));
        Assert.False(paginacion.IrAPagina(4));
        Assert.True(paginacion.IrAPagina(3));
        Assert.Equal(3, paginacion.PaginaActual);
    }

    [Fact]
    public void LaUltimaPaginaParcialTerminaEnElTotal()
    {
        // Page 3 starts at index 20 and ends at 25, the item total, rather than 30.
        var paginacion = new Paginacion(25, 10, 3);

        Assert.Equal(20, paginacion.ObtenerIndiceInicio());
        Assert.Equal(25, paginacion.ObtenerIndiceFinal());
    }
}

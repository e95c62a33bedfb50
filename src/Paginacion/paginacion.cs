/*
 * Tracks a 1-based current page over a fixed item count and gives index bounds for slicing each
 * page.
 */
using UnityEngine;

public class Paginacion
{
   
    public int ProductosPorPagina { get; set; }
    public int PaginaActual { get; private set; }
    public int TotalProductos { get; private set; }
    /// <summary>
    /// Rounds up, so 25 items at 10 per page make 3 pages. With 0 items there are 0 pages, which is
    /// why the constructor clamps against at least 1.
    /// </summary>
    public int TotalPaginas => Mathf.CeilToInt((float)TotalProductos / ProductosPorPagina);

    public Paginacion(int totalProductos, int productosPorPagina,int paginaActual = 1)
    {
        TotalProductos = totalProductos;
        ProductosPorPagina = productosPorPagina;
        PaginaActual = Mathf.Clamp(paginaActual, 1, Mathf.Max(1, TotalPaginas));
    }

   
    public void SiguientePagina()
    {
        if (PaginaActual < TotalPaginas)
            PaginaActual++;
    }

   
    public void PaginaAnterior()
    {
        if (PaginaActual > 1)
            PaginaActual--;
    }

    /// <summary>
    /// Start is inclusive and end is exclusive. Page 3 of 25 items at 10 per page covers indices 20
    /// to 25.
    /// </summary>
    public int ObtenerIndiceInicio()
    {
        return (PaginaActual - 1) * ProductosPorPagina;
    }

    public int ObtenerIndiceFinal()
    {
        return Mathf.Min(PaginaActual * ProductosPorPagina, TotalProductos);
    }

    public bool EsPrimeraPagina() => PaginaActual == 1;
    /// <summary>
    /// Uses &gt;=, so it is also true when there are no pages and the current page stays at 1.
    /// </summary>
    public bool EsUltimaPagina() => PaginaActual >= TotalPaginas;

    /// <summary>
    /// Out-of-range requests leave the current page unchanged and return false.
    /// </summary>
    public bool IrAPagina(int pagina)
    {
        if (pagina >= 1 && pagina <= TotalPaginas)
        {
            PaginaActual = pagina;
            return true;
        }
        return false;
    }
}

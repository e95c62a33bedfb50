/// <summary>
/// An empty class; it declares no fields and no methods.
/// </summary>
public class StockHelper
{
}

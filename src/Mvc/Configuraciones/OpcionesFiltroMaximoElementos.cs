namespace Dalrazo.Mvc.Configuraciones;

/// <summary>
/// Opciones de FiltroMaximoElementos.
/// </summary>
public class OpcionesFiltroMaximoElementos
{
    /// <summary>
    /// La cantidad máxima de elementos permitida.
    /// </summary>
    public int Cantidad { get; set; }
}

namespace Dalrazo.Api.Modelos;

/// <summary>
/// Marca una librería que incluye archivos estáticos incrustados en su wwwroot; la implementa una
/// clase de esa librería.
/// </summary>
public interface IStaticFileLib
{
}

namespace Dalrazo.Inyecciones;

/// <summary>
/// Opciones que registran servicios en la inyección de dependencias.
/// </summary>
public interface IOpcionesDeInyeccion
{
}

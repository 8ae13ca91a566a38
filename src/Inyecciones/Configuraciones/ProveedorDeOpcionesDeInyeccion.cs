using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones;

/// <summary>
/// Guarda una instancia de opciones de inyección por tipo, para que todas las llamadas compartan la misma.
/// </summary>
public class ProveedorDeOpcionesDeInyeccion
{
    private readonly Dictionary<Type, IOpcionesDeInyeccion> opciones = new Dictionary<Type, IOpcionesDeInyeccion>();

    /// <summary>
    /// Devuelve las opciones guardadas del tipo indicado, o null.
    /// </summary>
    public T Dame<T>() where T : class, IOpcionesDeInyeccion
        => opciones.TryGetValue(typeof(T), out var v_opciones) ? (T)v_opciones : null;

    /// <summary>
    /// Guarda las opciones bajo su tipo.
    /// </summary>
    public void Asigna<T>(T p_opciones) where T : class, IOpcionesDeInyeccion { opciones[typeof(T)] = p_opciones; }
}

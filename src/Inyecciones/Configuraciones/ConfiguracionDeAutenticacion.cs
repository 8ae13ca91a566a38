/*
 * Applies authentication options to an IServiceCollection, taken either directly or from a
 * ProveedorDeOpcionesDeInyeccion. Autenticacion reuses the options the provider returns from Dame.
 * When Dame returns null, a default OpcionesDeInyeccionDeAutenticacion is created, registered with
 * Asigna and returned, so the caller adjusts the same object the provider holds.
 */
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Mvc.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones; 

public static class ConfiguracionDeAutenticacion 
{
    public static void ConfiguraAutenticacion(this IServiceCollection p_servicios, OpcionesDeInyeccionDeAutenticacion p_opciones) 
       => p_opciones.Configura(p_servicios);

    public static void ConfiguraAutenticacion(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones) 
       => p_servicios.ConfiguraAutenticacion(p_opciones.Autenticacion());

    public static OpcionesDeInyeccionDeAutenticacion Autenticacion(this ProveedorDeOpcionesDeInyeccion p_proveedor)
    {
        var v_resultado = p_proveedor.Dame<OpcionesDeInyeccionDeAutenticacion>();
        if (v_resultado is not null) return v_resultado;
        v_resultado = new OpcionesDeInyeccionDeAutenticacion();
        p_proveedor.Asigna(v_resultado);
        return v_resultado;
    }

}

/*
 * Registers authorization services by handing an IServiceCollection to
 * OpcionesDeInyeccionDeAutorizacion.Configura. The overload taking a
 * ProveedorDeOpcionesDeInyeccion first resolves the options via Autorizacion. Autorizacion returns
 * any stored instance, or on null creates a default one and stores it with Asigna before returning
 * it.
 */
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Mvc.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones; 

public static class ConfiguracionDeAutorizacion 
{
    public static void ConfiguraAutorizacion(this IServiceCollection p_servicios, OpcionesDeInyeccionDeAutorizacion p_opciones) 
       => p_opciones.Configura(p_servicios);

    public static void ConfiguraAutorizacion(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones) 
       => p_servicios.ConfiguraAutorizacion(p_opciones.Autorizacion());

    public static OpcionesDeInyeccionDeAutorizacion Autorizacion(this ProveedorDeOpcionesDeInyeccion p_proveedor)
    {
        var v_resultado = p_proveedor.Dame<OpcionesDeInyeccionDeAutorizacion>();
        if (v_resultado is not null) return v_resultado;
        v_resultado = new OpcionesDeInyeccionDeAutorizacion();
        p_proveedor.Asigna(v_resultado);
        return v_resultado;
    }

}

/*
 * Adds middleware to an IApplicationBuilder through
 * OpcionesDeConfiguracionDeMiddlewares.Configura. The ProveedorDeOpcionesDeConfiguracion overload
 * gets the options from Middlewares. Middlewares returns what Dame yields. When that is null, it
 * creates a default instance, registers it with Asigna and returns it.
 */
using Microsoft.AspNetCore.Builder;
using Dalrazo.Mvc.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones; 

public static class ConfiguracionDeMiddlewares 
{
    public static void ConfiguraMiddlewares(this IApplicationBuilder p_aplicacion, OpcionesDeConfiguracionDeMiddlewares p_opciones) 
       => p_opciones.Configura(p_aplicacion);

    public static void ConfiguraMiddlewares(this IApplicationBuilder p_aplicacion, ProveedorDeOpcionesDeConfiguracion p_opciones) 
       => p_aplicacion.ConfiguraMiddlewares(p_opciones.Middlewares());

    public static OpcionesDeConfiguracionDeMiddlewares Middlewares(this ProveedorDeOpcionesDeConfiguracion p_proveedor)
    {
        var v_resultado = p_proveedor.Dame<OpcionesDeConfiguracionDeMiddlewares>();
        if (v_resultado is not null) return v_resultado;
        v_resultado = new OpcionesDeConfiguracionDeMiddlewares();
        p_proveedor.Asigna(v_resultado);
        return v_resultado;
    }

}

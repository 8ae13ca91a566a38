/*
 * Applies static-file options to an IApplicationBuilder, taking them either directly or from a
 * ProveedorDeOpcionesDeConfiguracion. The provider overload resolves the options through
 * ArchivosEstaticos. ArchivosEstaticos returns the instance the provider's Dame yields. When Dame
 * yields null, it creates a default instance and registers it with Asigna before returning it, so
 * the caller gets the object the provider now holds.
 */
using Microsoft.AspNetCore.Builder;
using Dalrazo.Mvc.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones; 

public static class ConfiguracionDeArchivosEstaticos 
{
    public static void ConfiguraArchivosEstaticos(this IApplicationBuilder p_aplicacion, OpcionesDeConfiguracionDeArchivosEstaticos p_opciones) 
       => p_opciones.Configura(p_aplicacion);

    public static void ConfiguraArchivosEstaticos(this IApplicationBuilder p_aplicacion, ProveedorDeOpcionesDeConfiguracion p_opciones) 
       => p_aplicacion.ConfiguraArchivosEstaticos(p_opciones.ArchivosEstaticos());

    public static OpcionesDeConfiguracionDeArchivosEstaticos ArchivosEstaticos(this ProveedorDeOpcionesDeConfiguracion p_proveedor)
    {
        var v_resultado = p_proveedor.Dame<OpcionesDeConfiguracionDeArchivosEstaticos>();
        if (v_resultado is not null) return v_resultado;
        v_resultado = new OpcionesDeConfiguracionDeArchivosEstaticos();
        p_proveedor.Asigna(v_resultado);
        return v_resultado;
    }

}

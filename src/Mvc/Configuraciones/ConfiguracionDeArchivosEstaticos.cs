/*
 * Applies static-file options to an application builder. The first overload passes the builder to
 * the options' own Configura method. The second overload first obtains those options from a
 * configuration-options provider through ArchivosEstaticos, then delegates to the first.
 */
using Microsoft.AspNetCore.Builder;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Mvc.Configuraciones
{
    public static class ConfiguracionDeArchivosEstaticos
    {
        public static void ConfiguraArchivosEstaticos(this IApplicationBuilder p_aplicacion, OpcionesDeConfiguracionDeArchivosEstaticos p_opciones)
        {
            p_opciones.Configura(p_aplicacion);
        }

        public static void ConfiguraArchivosEstaticos(this IApplicationBuilder p_aplicacion, ProveedorDeOpcionesDeConfiguracion p_opciones)
        {
            ConfiguraArchivosEstaticos(p_aplicacion, ArchivosEstaticos(p_opciones));
        }

        public static OpcionesDeConfiguracionDeArchivosEstaticos ArchivosEstaticos(this ProveedorDeOpcionesDeConfiguracion p_proveedor)
        {
            OpcionesDeConfiguracionDeArchivosEstaticos t_opciones = p_proveedor.Dame<OpcionesDeConfiguracionDeArchivosEstaticos>();
            // When Dame yields null, a default instance is created and stored back in the provider
            // with Asigna, so the caller always gets a non-null object.
            if (t_opciones == null)
            {
                t_opciones = new OpcionesDeConfiguracionDeArchivosEstaticos();
                p_proveedor.Asigna(t_opciones);
            }
            return t_opciones;
        }
    }
}

/*
 * Applies middleware options to an application builder by passing the builder to the options'
 * Configura method. The second overload first obtains the options from a configuration-options
 * provider through Middlewares.
 */
using Microsoft.AspNetCore.Builder;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Mvc.Configuraciones
{
    public static class ConfiguracionDeMiddlewares
    {
        public static void ConfiguraMiddlewares(this IApplicationBuilder p_aplicacion, OpcionesDeConfiguracionDeMiddlewares p_opciones)
        {
            p_opciones.Configura(p_aplicacion);
        }

        public static void ConfiguraMiddlewares(this IApplicationBuilder p_aplicacion, ProveedorDeOpcionesDeConfiguracion p_opciones)
        {
            ConfiguraMiddlewares(p_aplicacion, Middlewares(p_opciones));
        }

        public static OpcionesDeConfiguracionDeMiddlewares Middlewares(this ProveedorDeOpcionesDeConfiguracion p_proveedor)
        {
            OpcionesDeConfiguracionDeMiddlewares t_opciones = p_proveedor.Dame<OpcionesDeConfiguracionDeMiddlewares>();
            // Get-or-create: when Dame yields null, a fresh default instance is registered in the
            // provider with Asigna and returned, so callers never receive null.
            if (t_opciones == null)
            {
                t_opciones = new OpcionesDeConfiguracionDeMiddlewares();
                p_proveedor.Asigna(t_opciones);
            }
            return t_opciones;
        }
    }
}

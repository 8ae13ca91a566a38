/*
 * Applies filter options to MvcOptions. One overload passes MvcOptions to the options' Configura
 * method. The other fetches the options from an injection-options provider first, through Filtros.
 */
using Microsoft.AspNetCore.Mvc;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Mvc.Configuraciones
{
    public static class ConfiguracionDeFiltros
    {
        public static void ConfiguraFiltros(this MvcOptions p_opcionesMvc, OpcionesDeInyeccionDeFiltros p_opciones)
        {
            p_opciones.Configura(p_opcionesMvc);
        }

        public static void ConfiguraFiltros(this MvcOptions p_opcionesMvc, ProveedorDeOpcionesDeInyeccion p_opciones)
        {
            ConfiguraFiltros(p_opcionesMvc, Filtros(p_opciones));
        }

        public static OpcionesDeInyeccionDeFiltros Filtros(this ProveedorDeOpcionesDeInyeccion p_proveedor)
        {
            OpcionesDeInyeccionDeFiltros t_opciones = p_proveedor.Dame<OpcionesDeInyeccionDeFiltros>();
            // When Dame yields null, a default instance is created, stored in the provider with
            // Asigna, and returned, so the result is never null.
            if (t_opciones == null)
            {
                t_opciones = new OpcionesDeInyeccionDeFiltros();
                p_proveedor.Asigna(t_opciones);
            }
            return t_opciones;
        }
    }
}

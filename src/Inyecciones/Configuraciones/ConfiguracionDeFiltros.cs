/*
 * Applies filter options to MvcOptions through OpcionesDeInyeccionDeFiltros.Configura. With a
 * ProveedorDeOpcionesDeInyeccion, Filtros supplies the options. It returns the stored instance if
 * Dame finds one; otherwise it returns a new default, which is first registered with Asigna so the
 * provider holds it afterwards.
 */
using Microsoft.AspNetCore.Mvc;
using Dalrazo.Mvc.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones; 

public static class ConfiguracionDeFiltros 
{
    public static void ConfiguraFiltros(this MvcOptions p_opcionesMvc, OpcionesDeInyeccionDeFiltros p_opciones) 
       => p_opciones.Configura(p_opcionesMvc);

    public static void ConfiguraFiltros(this MvcOptions p_opcionesMvc, ProveedorDeOpcionesDeInyeccion p_opciones) 
       => p_opcionesMvc.ConfiguraFiltros(p_opciones.Filtros());

    public static OpcionesDeInyeccionDeFiltros Filtros(this ProveedorDeOpcionesDeInyeccion p_proveedor)
    {
        var v_resultado = p_proveedor.Dame<OpcionesDeInyeccionDeFiltros>();
        if (v_resultado is not null) return v_resultado;
        v_resultado = new OpcionesDeInyeccionDeFiltros();
        p_proveedor.Asigna(v_resultado);
        return v_resultado;
    }

}

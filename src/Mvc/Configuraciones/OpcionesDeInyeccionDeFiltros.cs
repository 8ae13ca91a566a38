using Microsoft.AspNetCore.Mvc;

using Dalrazo.Inyecciones;
using Dalrazo.Mvc.Filtros;

namespace Dalrazo.Mvc.Configuraciones
{
    /// <summary>
    /// Opciones de inyección de filtros.
    /// </summary>
    public class OpcionesDeInyeccionDeFiltros : IOpcionesDeInyeccion
    {
        /// <summary>
        /// Añade FiltroMaximoElementos a los filtros de MVC.
        /// </summary>
        internal void Configura(MvcOptions p_opcionesMvc) { p_opcionesMvc.Filters.Add<FiltroMaximoElementos>(); }
    }
}

using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Dalrazo.CasosDeUso.Excepciones;
using Dalrazo.Mvc.Atributos;

namespace Dalrazo.Ejemplo.Controladores;

/// <summary>
/// El color de un elemento; se escribe por su nombre.
/// </summary>
public enum Color { Rojo, Verde, Azul }

/// <summary>
/// Un elemento de la lista.
/// </summary>
public record Elemento(int Id, Color Color);

/// <summary>
/// Acciones que alcanzan cada trabajo de la librería una vez.
/// </summary>
[ApiController]
public class ControladorDeEjemplo : ControllerBase
{
    private const int c_totalDeElementos = 20;

    [HttpGet("STD/saludo")]
    public string SaludoEstandar() => "STD: saludo estándar";

    [HttpGet("CUS/saludo")]
    public string SaludoAMedida() => "CUS: saludo a medida";

    [HttpGet("STD/despedida")]
    public string DespedidaEstandar() => "STD: despedida estándar";

    [HttpGet("elementos")]
    public IEnumerable<Elemento> Elementos([ElementosLimitados] int cantidad)
        => Enumerable.Range(1, cantidad).Select(DameElemento);

    [HttpGet("elementos/{id:int}")]
    public Elemento Elemento(int id)
        => id >= 1 && id <= c_totalDeElementos ? DameElemento(id) : throw new NoExisteException($"No existe el elemento {id}");

    [Authorize(Roles = "administrador")]
    [HttpGet("administracion")]
    public string Administracion() => "Acceso de administrador";

    [Authorize(Policy = "lectura,informes")]
    [HttpGet("informes")]
    public string Informes() => "Acceso a informes";

    private static Elemento DameElemento(int p_id) => new Elemento(p_id, (Color)(p_id % 3));
}

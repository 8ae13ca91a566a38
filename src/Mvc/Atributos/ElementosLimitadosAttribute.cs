using System;

namespace Dalrazo.Mvc.Atributos;

/// <summary>
/// Marca un parámetro de una acción cuyo valor no puede superar la cantidad de OpcionesFiltroMaximoElementos.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public class ElementosLimitadosAttribute : Attribute
{
}

/*
 * Holds the comma-separated requirement names that HandlerDeRequisitos checks against the user's
 * claims; a null string is rejected at construction.
 */
using Microsoft.AspNetCore.Authorization;
using System;

namespace Dalrazo.Mvc.Modelos; 

public class RequisitoDeAutorizacion : IAuthorizationRequirement
{
    public string Requisitos { get; init; }
    public RequisitoDeAutorizacion(string p_requisitos)
    {
        Requisitos = p_requisitos ?? throw new ArgumentNullException(nameof(p_requisitos));
    }
}

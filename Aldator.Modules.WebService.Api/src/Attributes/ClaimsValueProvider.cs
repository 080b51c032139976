/*
 * Supplies model-binding values from a ClaimsPrincipal, treating each key or prefix as an exact
 * claim type and returning all values of that type together.
 */
using System.Globalization;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Primitives;

namespace Aldator.Modules.WebService.Api.Attributes;

public class ClaimsValueProvider: BindingSourceValueProvider
{
    private readonly ClaimsPrincipal _claimsIdentity;

    public ClaimsValueProvider(BindingSource bindingSource, ClaimsPrincipal claimsIdentity)
        : base(bindingSource)
    {
        _claimsIdentity = claimsIdentity;
    }

    public override bool ContainsPrefix(string prefix)
    {
        return _claimsIdentity.HasClaim(claim => claim.Type == prefix);
    }

    public override ValueProviderResult GetValue(string key)
    {
        var values = _claimsIdentity
            .FindAll(key)
            .Select(claim => claim.Value)
            .ToArray();

        // No claims of that type returns None, so binding treats the value as missing rather than
        // as an empty string.
        if (values.Length == 0)
        {
            return ValueProviderResult.None;
        }

        return new ValueProviderResult(new StringValues(values), CultureInfo.InvariantCulture);
    }
}

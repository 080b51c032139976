/*
 * Defines one shared, non-greedy binding source with the id "Claims" that reads from the request,
 * exposed through the static BindingSource property.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Aldator.Modules.WebService.Api.Attributes;

public class ClaimsBindingSource: BindingSource
{
    private ClaimsBindingSource()
        : base("Claims", "ClaimsBindingSource", false, true)
    { }

    public static ClaimsBindingSource BindingSource { get; set; } = new ClaimsBindingSource();
}

/*
 * Razor page model for the login view; OnGet does nothing, so a GET simply renders the page.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Aldator.Modules.WebService.DataLayer.EfClasses;

namespace Aldator.Modules.WebService.Api.Views.Auth
{
    public class LoginModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}

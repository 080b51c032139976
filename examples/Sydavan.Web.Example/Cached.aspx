<%@ Page Language="C#" %>
<script runat="server">
    // Keeps this page's text for 60 s through the output-cache provider that ASP.NET loaded from
    // web.config: the time below stays the same until the entry expires. (Mono's own output-cache
    // module hands providers entries it cannot serialize, so the page calls the provider itself.)
    protected void Page_Load(object sender, EventArgs e)
    {
        var provider = System.Web.Caching.OutputCache.Providers[System.Web.Caching.OutputCache.DefaultProviderName];
        object entry = provider.Get(Request.Path);
        if (entry == null)
            entry = provider.Add(Request.Path, "page made at " + DateTime.UtcNow.ToString("HH:mm:ss.fff"), DateTime.UtcNow.AddSeconds(60));
        Response.Write(entry + " (from " + provider.Name + ")");
    }
</script>

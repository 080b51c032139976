<%@ Page Language="C#" %>
<script runat="server">
    // Counts this visitor's requests in the session, which the encrypted provider keeps in the store.
    protected void Page_Load(object sender, EventArgs e)
    {
        int visits = (Session["visits"] as int? ?? 0) + 1;
        Session["visits"] = visits;
        Response.Write("visits in this session: " + visits);
    }
</script>

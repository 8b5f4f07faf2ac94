<%@ Page Language="C#" %>
<script runat="server">
    // The site's error page (002 Application_Error): the error is told the way the site tells every error (087 ExceptionHandler),
    // on this page, which the transfer did not make the request's handler.
    protected void Page_Load(object sender, EventArgs e)
    {
        Exception error = Server.GetLastError();
        if (error == null)
            return;
        Context.Handler = this;
        ExceptionHandler.Handle(error.GetBaseException());
    }
</script>
<!DOCTYPE html>
<html><head><title>Error</title></head><body><form id="form1" runat="server">程序出错，请稍后再试。</form></body></html>

<%@ Page Language="C#" %>
<%@ Register Assembly="CalreNo" Namespace="mellevio.com.cn" TagPrefix="cc" %>
<script runat="server">
    protected void editor_Submit(object sender, CalreNo.SubmitEventArgs e)
    {
        result.Text = Server.HtmlEncode(e.Text);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>CalreNo 示例</title>
</head>
<body>
    <form id="form1" runat="server">
        <cc:CalreNo ID="editor" runat="server" OnSubmit="editor_Submit" />
        <pre id="result"><asp:Literal ID="result" runat="server" /></pre>
    </form>
</body>
</html>

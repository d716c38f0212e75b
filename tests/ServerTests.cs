using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// 服务端: 输出, 资源, 回发, 上传
[Collection("site")]
public class ServerTests(SiteFixture site)
{
    Task<string> Get(string url) => site.Http.GetStringAsync(url);

    static string Field(string html, string name) => WebUtility.HtmlDecode(Regex.Match(html, $"name=\"{name}\" id=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value);

    [Fact]
    public async Task PageRendersEditorScriptsAndSetsUpServer()
    {
        var html = await Get(site.Url);
        var head = html[..html.IndexOf("</head>")];
        Assert.Equal(8, Regex.Matches(head, "<script src='/WebResource.axd").Count);
        Assert.Single(Regex.Matches(head, "<link rel=\"stylesheet\" type=\"text/css\" href=\"/WebResource.axd"));
        Assert.Contains("<table id=\"mellevio_com_cn_editarea\" style=\"display:block;\"", html);
        Assert.Contains("<iframe style=\"margin:5px 0 5px 0;\" id=\"editor_EditorWindow\"", html);
        Assert.Contains("<input type=\"hidden\"  name=\"mellevio_com_cn_CalreNo_content\"", html);
        Assert.Contains("window.onload = InitEditorContent;", html);
        Assert.True(File.Exists(Path.Combine(site.ExampleDir, "UploadImage.aspx")));
        Assert.True(Directory.Exists(Path.Combine(site.ExampleDir, "upimage")) && Directory.Exists(Path.Combine(site.ExampleDir, "upfiles")));
    }

    [Fact]
    public async Task BadSavePathIsReported()
    {
        Assert.StartsWith("图片保存目录设置有错误，请检测您的设置！<br/>", await Get(site.Url.Replace("Default", "Options")));
    }

    [Theory]
    [InlineData("<script src='([^']+)'", "text/javascript")]
    [InlineData("<link rel=\"stylesheet\" type=\"text/css\" href=\"([^\"]+)\"", "text/css")]
    [InlineData("ShowDialog\\('([^&]+&[^&]+)&", "text/html")]
    [InlineData("class=\"calreno_toolbar_toolimg\" src=\"([^\"]+)\"", "image/gif")]
    [InlineData("background=\"([^\"]+)\"", "image/jpeg")]
    public async Task ResourcesAreServedWithTheirType(string pattern, string type)
    {
        var url = Regex.Match(await Get(site.Url), pattern).Groups[1].Value;
        var response = await site.Http.GetAsync(new Uri(new Uri(site.Url), url));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(type, response.Content.Headers.ContentType!.MediaType);
        Assert.NotEmpty(await response.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task PostbackFiresSubmitAndHandsTheTextBack()
    {
        var encoded = Uri.EscapeDataString("<b>粗体</b> & \"引号\"");
        var response = await (await site.Http.PostAsync(site.Url, new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__VIEWSTATE"] = Field(await Get(site.Url), "__VIEWSTATE"),
            ["editor"] = "",
            ["mellevio_com_cn_CalreNo_content"] = encoded,
        }))).Content.ReadAsStringAsync();
        Assert.Contains("<pre id=\"result\">&lt;b&gt;粗体&lt;/b&gt; &amp; &quot;引号&quot;</pre>", response);
        Assert.Contains($"CalreNo_WebResources.bodyStr = decodeURIComponent(\"{encoded}\");", response);
    }

    [Fact]
    public async Task GeneratedUploadPageSavesTheFile()
    {
        var url = new Uri(new Uri(site.Url), "UploadImage.aspx?s=~/upimage&f=.gif").ToString();
        var page = await Get(url);
        var form = new MultipartFormDataContent
        {
            { new StringContent(Field(page, "__VIEWSTATE")), "__VIEWSTATE" },
            { new StringContent(Field(page, "__EVENTVALIDATION")), "__EVENTVALIDATION" },
            { new StringContent("上传"), "btnUp" },
            { new ByteArrayContent("GIF89a"u8.ToArray()), "fuImg", "a.gif" },
        };
        var response = await (await site.Http.PostAsync(url, form)).Content.ReadAsStringAsync();
        var path = Regex.Match(response, "parent\\.uploaded\\(\"(/upimage/\\d+\\.gif)\"\\);").Groups[1].Value;
        Assert.True(File.Exists(site.ExampleDir + path), response);
        Assert.Contains("parent.ClickRadio(\"net\");", response);
    }
}

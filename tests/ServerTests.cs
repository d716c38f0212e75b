/*
 * Checks the server side over plain HTTP with the fixture's HttpClient, without the browser: the
 * rendered page, the content types of served resources, postback and the generated upload page.
 * Field takes hidden form values from a fetched page so that a later POST can send them back.
 * Upload chains a GET of the upload page with a multipart POST that carries those values and a
 * small file.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// 服务端: 输出, 资源, 回发, 上传
[Collection("site")]
public class ServerTests(SiteFixture site)
{
    Task<string> Get(string url) => site.Http.GetStringAsync(url);

    /// <summary>
    /// The regex needs the name, id and value attributes in exactly this order. With no match,
    /// Groups[1].Value is "", and HtmlDecode undoes the attribute encoding.
    /// </summary>
    static string Field(string html, string name) => WebUtility.HtmlDecode(Regex.Match(html, $"name=\"{name}\" id=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value);

    [Fact]
    public async Task PageRendersEditorScriptsAndSetsUpServer()
    {
        var html = await Get(site.Url);
        // Only the head is searched, so the counts cover the 8 scripts and one stylesheet
        // registered there.
        var head = html[..html.IndexOf("</head>")];
        Assert.Equal(8, Regex.Matches(head, "<script src='/WebResource.axd").Count);
        Assert.Single(Regex.Matches(head, "<link rel=\"stylesheet\" type=\"text/css\" href=\"/WebResource.axd"));
        Assert.Contains("<table id=\"mellevio_com_cn_editarea\" style=\"display:block;\"", html);
        Assert.Contains("<iframe style=\"margin:5px 0 5px 0;\" id=\"editor_EditorWindow\"", html);
        Assert.Contains("<input type=\"hidden\"  name=\"mellevio_com_cn_CalreNo_content\"", html);
        Assert.Contains("window.onload = InitEditorContent;", html);
        // Starting the site also leaves the upload page and both upload folders in the example
        // directory.
        Assert.True(File.Exists(Path.Combine(site.ExampleDir, "UploadImage.aspx")));
        Assert.True(Directory.Exists(Path.Combine(site.ExampleDir, "upimage")) && Directory.Exists(Path.Combine(site.ExampleDir, "upfiles")));
    }

    [Fact]
    public async Task BadSavePathIsReported()
    {
        // Options.aspx points the image save path below a file, and the page opens with the path
        // error.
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
        // Group 1 captures one resource URL from the page. For ShowDialog it stops before the
        // second &, dropping the remaining parameters. Resolving against the page URL handles both
        // relative and rooted URLs.
        var url = Regex.Match(await Get(site.Url), pattern).Groups[1].Value;
        var response = await site.Http.GetAsync(new Uri(new Uri(site.Url), url));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(type, response.Content.Headers.ContentType!.MediaType);
        Assert.NotEmpty(await response.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task PostbackFiresSubmitAndHandsTheTextBack()
    {
        var text = "<b>粗体</b> & \"引号\"";
        // The content field is sent URI-escaped, as the browser sends it, together with the page's
        // view state.
        var response = await (await site.Http.PostAsync(site.Url, new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__VIEWSTATE"] = Field(await Get(site.Url), "__VIEWSTATE"),
            ["editor"] = "",
            ["mellevio_com_cn_CalreNo_content"] = Uri.EscapeDataString(text),
        }))).Content.ReadAsStringAsync();
        // The result shows the text HTML-encoded, including & and the quotes.
        Assert.Contains("<pre id=\"result\">&lt;b&gt;粗体&lt;/b&gt; &amp; &quot;引号&quot;</pre>", response);
        // The page returns the text as a decodeURIComponent argument, and unescaping it must give
        // back the exact original.
        Assert.Equal(text, Uri.UnescapeDataString(Regex.Match(response, "bodyStr = decodeURIComponent\\(\"([^\"]*)\"\\);").Groups[1].Value));
    }

    [Fact]
    public async Task GeneratedUploadPageSavesTheFile()
    {
        var response = await Upload(".gif|.bmp|.jpg|.png", "a.gif");
        var path = Regex.Match(response, "parent\\.uploaded\\(\"(/upimage/\\d+\\.gif)\"\\);").Groups[1].Value;
        Assert.True(File.Exists(site.ExampleDir + path), response);
        Assert.Contains("parent.ClickRadio(\"net\");", response);
        // 服务端按控件设置的目录与类型核对, 不信请求里的 f
        foreach (var (filter, name) in new[] { (".gif|.bmp|.jpg|.png", "a.txt"), (".txt", "a.txt") })
            Assert.Contains("文件类型或保存位置无效", await Upload(filter, name));
        Assert.Empty(Directory.GetFiles(Path.Combine(site.ExampleDir, "upimage"), "*.txt"));
        // A double quote in the f query is emitted into the script escaped as \".
        Assert.Contains("var filter =\"a\\\"b\";", await Get(new Uri(new Uri(site.Url), "UploadImage.aspx?f=a%22b").ToString()));
    }

    async Task<string> Upload(string filter, string name)
    {
        // s gives the save folder and f the allowed extensions, with | between them.
        var url = new Uri(new Uri(site.Url), "UploadImage.aspx?s=~/upimage&f=" + Uri.EscapeDataString(filter)).ToString();
        var page = await Get(url);
        var form = new MultipartFormDataContent
        {
            { new StringContent(Field(page, "__VIEWSTATE")), "__VIEWSTATE" },
            { new StringContent(Field(page, "__EVENTVALIDATION")), "__EVENTVALIDATION" },
            { new StringContent("上传"), "btnUp" },
            { new ByteArrayContent("GIF89a"u8.ToArray()), "fuImg", name },
        };
        return await (await site.Http.PostAsync(url, form)).Content.ReadAsStringAsync();
    }
}

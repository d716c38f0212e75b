using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// 服务端: 输出, 资源, 回发, 上传
[Collection("site")]
public class ServerTests(SiteFixture site)
{
    string Get(string url) => site.Http.GetStringAsync(url).Result;

    static string Field(string html, string name) => WebUtility.HtmlDecode(Regex.Match(html, $"name=\"{name}\" id=\"{name}\" value=\"([^\"]*)\"").Groups[1].Value);

    [Fact]
    public void PageRendersEditorScriptsAndSetsUpServer()
    {
        var html = Get(site.Url);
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

    [Theory]
    [InlineData("<script src='([^']+)'", "text/javascript")]
    [InlineData("<link rel=\"stylesheet\" type=\"text/css\" href=\"([^\"]+)\"", "text/css")]
    [InlineData("ShowDialog\\('([^&]+&[^&]+)&", "text/html")]
    [InlineData("class=\"calreno_toolbar_toolimg\" src=\"([^\"]+)\"", "image/gif")]
    [InlineData("background=\"([^\"]+)\"", "image/jpeg")]
    public void ResourcesAreServedWithTheirType(string pattern, string type)
    {
        var url = Regex.Match(Get(site.Url), pattern).Groups[1].Value;
        var response = site.Http.GetAsync(new Uri(new Uri(site.Url), url)).Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(type, response.Content.Headers.ContentType!.MediaType);
        Assert.True(response.Content.ReadAsByteArrayAsync().Result.Length > 0);
    }

    [Fact]
    public void PostbackFiresSubmitAndHandsTheTextBack()
    {
        var encoded = Uri.EscapeDataString("<b>粗体</b> & \"引号\"");
        var response = site.Http.PostAsync(site.Url, new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__VIEWSTATE"] = Field(Get(site.Url), "__VIEWSTATE"),
            ["editor"] = "",
            ["mellevio_com_cn_CalreNo_content"] = encoded,
        })).Result.Content.ReadAsStringAsync().Result;
        Assert.Contains("<pre id=\"result\">&lt;b&gt;粗体&lt;/b&gt; &amp; &quot;引号&quot;</pre>", response);
        Assert.Contains($"CalreNo_WebResources.bodyStr = decodeURIComponent(\"{encoded}\");", response);
    }

    [Fact]
    public void GeneratedUploadPageSavesTheFile()
    {
        var url = new Uri(new Uri(site.Url), "UploadImage.aspx?s=~/upimage&f=.gif").ToString();
        var page = Get(url);
        var form = new MultipartFormDataContent
        {
            { new StringContent(Field(page, "__VIEWSTATE")), "__VIEWSTATE" },
            { new StringContent(Field(page, "__EVENTVALIDATION")), "__EVENTVALIDATION" },
            { new StringContent("上传"), "btnUp" },
            { new ByteArrayContent("GIF89a"u8.ToArray()), "fuImg", "a.gif" },
        };
        var response = site.Http.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result;
        var path = Regex.Match(response, "parent\\.uploaded\\(\"(/upimage/\\d+\\.gif)\"\\);").Groups[1].Value;
        Assert.True(File.Exists(site.ExampleDir + path), response);
        Assert.Contains("parent.ClickRadio(\"net\");", response);
    }
}

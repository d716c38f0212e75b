/*
 * Starts the example site once for the "site" collection and shares it with one headless Chromium.
 * The constructor finds the example directory by walking up from the test binaries, picks two
 * ports, writes Options.aspx, runs the start script and polls until the page answers; only then
 * does it start the browser. Dispose reverses this: it quits the browser, stops the script,
 * force-kills it if needed and deletes the generated page. Until is a polling helper that the
 * tests also use.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using Xunit;

// 以 README 的启动命令 (example/start) 在空闲端口启动示例站点, 并共用一个 Chromium
public sealed class SiteFixture : IDisposable
{
    public readonly string Url, ExampleDir;
    public readonly HttpClient Http = new();
    public readonly ChromeDriver Driver;
    readonly Process site;

    public SiteFixture()
    {
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "example", "start"))) dir = Path.GetDirectoryName(dir)!;
        ExampleDir = Path.Combine(dir, "example");
        var start = new ProcessStartInfo("bash", Path.Combine(ExampleDir, "start"));
        var port = FreePort();
        // PORT serves HTTP, which the test URL uses, and FASTCGI_PORT is a second free port handed
        // to the script.
        start.Environment["PORT"] = port.ToString();
        start.Environment["FASTCGI_PORT"] = FreePort().ToString();
        Url = $"http://127.0.0.1:{port}/Default.aspx";
        // 上传关闭, 保存路径无效, 代码设置 Text 的页面
        File.WriteAllText(Path.Combine(ExampleDir, "Options.aspx"), "<%@ Page Language=\"C#\" %>\n<%@ Register Assembly=\"CalreNo\" Namespace=\"mellevio.com.cn\" TagPrefix=\"cc\" %>\n"
            + "<html><head runat=\"server\"></head><body><form runat=\"server\"><cc:CalreNo ID=\"editor\" runat=\"server\" DisableFileUpload=\"true\" ImageFileSavePath=\"~/Default.aspx/x\" Text=\"50% + 1\" />"
            + "<pre id=\"text\"><%= Server.HtmlEncode(editor.Text) %></pre></form></body></html>");
        site = Process.Start(start)!;
        // Allows up to 300 seconds for startup; errors while nothing is listening yet are retried
        // by Until.
        Until(() => Http.GetAsync(Url).Result.IsSuccessStatusCode, 300);
        var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
        options.AddArguments("--headless=new", "--no-sandbox", "--disable-gpu", "--no-first-run", "--disable-background-networking",
            "--disable-component-update", "--disable-sync", "--window-size=1200,900");
        Driver = new ChromeDriver(ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver"), options);
    }

    static int FreePort()
    {
        // Port 0 lets the system pick a free loopback port, which is read back before the listener
        // is stopped.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void Until(Func<bool> condition, int seconds = 10)
    {
        // Retries every 200 ms, so the default 10 seconds gives about 50 tries.
        for (var end = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(200))
        {
            try { if (condition()) return; }
            catch (Exception) when (DateTime.Now < end) { continue; }
            if (DateTime.Now > end) throw new TimeoutException("condition not met");
        }
    }

    public void Dispose()
    {
        Driver.Quit();
        Process.Start("kill", site.Id.ToString()).WaitForExit();//start 脚本收到 TERM 时结束两个服务
        // Waits 20 seconds for a clean exit, then kills the whole process tree.
        if (!site.WaitForExit(20000)) site.Kill(true);
        File.Delete(Path.Combine(ExampleDir, "Options.aspx"));
    }
}

/// <summary>
/// Binds the "site" name to a single SiteFixture instance shared by both test classes.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }

/*
 * Drives the editor on the example pages through the shared headless Chromium, reading and
 * changing the editor's own document with JavaScript on CalreNo_WebResources._EditorDocument
 * rather than through the outer page. Each test first calls Open, which waits for the history
 * object to report a non-negative index so that the later steps find a loaded editor. Keystrokes
 * go into the editor iframe, and toolbar and menu items are clicked by their alt text or caption.
 * Dialogs live in their own frame: InDialog enters it, runs the steps and returns only after the
 * dialog has closed. All tests share one browser and server through the "site" collection, so
 * xUnit runs them one after another.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using Xunit;

// 浏览器: 从示例页面操作编辑器
[Collection("site")]
public class BrowserTests(SiteFixture site)
{
    IWebDriver Driver => site.Driver;

    /// <summary>
    /// Selenium returns JavaScript numbers as long, booleans as bool and strings as string, which
    /// is why the callers cast the result to those types.
    /// </summary>
    object Js(string script) => ((IJavaScriptExecutor)Driver).ExecuteScript(script)!;

    string EditorHtml() => (string)Js("return CalreNo_WebResources._EditorDocument.body.innerHTML;");

    /// <summary>
    /// The selector goes inside double quotes without escaping, so callers pass single-quoted
    /// attribute values such as table[border='4'].
    /// </summary>
    long Count(string selector) => (long)Js($"return CalreNo_WebResources._EditorDocument.querySelectorAll(\"{selector}\").length;");

    void Open(string page = "Default")
    {
        // Swaps the page name in the fixture URL, so Open("Options") turns .../Default.aspx into
        // .../Options.aspx.
        Driver.Navigate().GoToUrl(site.Url.Replace("Default", page));
        // The typeof check short-circuits before .index is read, so the condition gives false
        // rather than an error until the script has loaded.
        SiteFixture.Until(() => (bool)Js("return typeof CalreNo_History == 'object' && CalreNo_History.index >= 0;"));
    }

    void Type(string text)
    {
        // Keys only reach the editor when they are sent to the body inside its iframe, and
        // switching back afterwards is needed because every other helper looks in the top page.
        Driver.SwitchTo().Frame("editor_EditorWindow");
        Driver.FindElement(By.TagName("body")).SendKeys(text);
        Driver.SwitchTo().DefaultContent();
    }

    /// <summary>
    /// selectAllChildren on the first match selects all of that element's content, so toolbar
    /// commands apply to it. The selector sits in single quotes and must not contain them.
    /// </summary>
    void Select(string selector) => Js($"var d = CalreNo_WebResources._EditorDocument; d.getSelection().selectAllChildren(d.querySelector('{selector}'));");

    /// <summary>
    /// Collapses the caret to offset 0 of the first cell, so table menu commands act on row 0,
    /// column 0.
    /// </summary>
    void CaretInCell() => Js("var d = CalreNo_WebResources._EditorDocument; d.getSelection().collapse(d.querySelector('td'), 0);");

    void Click(string alt) => Driver.FindElement(By.CssSelector($"img[alt='{alt}']")).Click();

    /// <summary>
    /// The class must match the attribute exactly, so a menu item that carries extra classes would
    /// not be found.
    /// </summary>
    void MenuItem(string item) => Driver.FindElement(By.XPath($"//div[@class='calreno_menu_item' and text()='{item}']")).Click();

    void Menu(string button, string item)
    {
        Click(button);
        MenuItem(item);
    }

    // 在对话框页面里操作, 然后回到示例页面
    void InDialog(Action action)
    {
        Driver.SwitchTo().Frame("mellevio_com_cn_CalreNo_dialog");
        // The ok button marks the dialog page as loaded; steps taken before that could run against
        // an empty frame.
        SiteFixture.Until(() => Driver.FindElements(By.Id("ok")).Count == 1);
        action();
        Driver.SwitchTo().DefaultContent();
        // Waiting until the dialog frame element is gone ensures the dialog has finished applying
        // its change before the test asserts on the editor.
        SiteFixture.Until(() => Driver.FindElements(By.Id("mellevio_com_cn_CalreNo_dialog")).Count == 0);
    }

    [Fact]
    public void BoldTextIsSavedAndLoadedBack()
    {
        Open();
        Type("保存");
        Select("body");
        Click("字体加粗");
        Driver.FindElement(By.CssSelector("input[value='保存']")).Click();
        // The postback reloads the page, so this waits for a non-empty result element on the new
        // page.
        SiteFixture.Until(() => Driver.FindElements(By.Id("result")).Count == 1 && Driver.FindElement(By.Id("result")).Text != "");
        Assert.Equal("<b>保存</b>", Driver.FindElement(By.Id("result")).Text);
        // The editor starts up again after the reload, and EditorHtml is read only after that.
        SiteFixture.Until(() => (bool)Js("return CalreNo_History.index >= 0;"));
        Assert.Equal("<b>保存</b>", EditorHtml());
        // Writes a raw value containing a double quote straight into the hidden field and submits
        // it, checking that it returns unchanged to both the result and the editor.
        Js("document.getElementsByName('mellevio_com_cn_CalreNo_content')[0].value = 'a\"b'; document.forms[0].submit();");
        SiteFixture.Until(() => Driver.FindElement(By.Id("result")).Text == "a\"b" && EditorHtml() == "a\"b");
    }

    [Fact]
    public void TextSetInCodeIsShownAsWritten()
    {
        Open("Options");
        // A bare % is a malformed escape for decodeURIComponent, so this checks that text set in
        // code reaches both the editor and the server unchanged.
        Assert.Equal("50% + 1", EditorHtml());
        Assert.Equal("50% + 1", Driver.FindElement(By.Id("text")).Text);
    }

    [Fact]
    public void ToolbarInsertsAndPositions()
    {
        Open();
        Click("插入栏目");
        Assert.Contains("<fieldset><legend>栏目</legend>", EditorHtml());
        Select("legend");
        Click("相对绝对位置");
        Click("上移一层");
        // The attribute must read exactly like this after switching to absolute position and
        // raising one layer, starting from z-index 1.
        Assert.Equal("position: absolute; z-index: 1;", Js("return CalreNo_WebResources._EditorDocument.querySelector('legend').getAttribute('style');"));
    }

    [Fact]
    public void HtmlModeShowsAndTakesTheSource()
    {
        Open();
        Type("abc");
        Select("body");
        Click("斜体");
        // Finds the mode image by the 'Html' in its onclick handler.
        Driver.FindElement(By.CssSelector("img[onclick*=\"'Html'\"]")).Click();
        Assert.False(Driver.FindElement(By.Id("mellevio_com_cn_editarea")).Displayed);
        // In source mode the markup shows as text, so innerText holds the tags.
        Assert.Equal("<i>abc</i>", Js("return CalreNo_WebResources._EditorDocument.body.innerText;"));
        // Keys.Null releases Control after Ctrl+A, so the new source is typed without the modifier
        // held.
        Type(Keys.Control + "a" + Keys.Null + "<u>源码</u>");
        // After getEditorBody() the hidden field holds the content URI-escaped, so it is compared
        // with EscapeDataString of the typed source.
        Assert.Equal(Uri.EscapeDataString("<u>源码</u>"), Js("getEditorBody(); return document.getElementsByName('mellevio_com_cn_CalreNo_content')[0].value;"));
        // Undo and redo also work in source mode; the redo restores the typed source before the
        // switch back to design.
        Type(Keys.Control + "z");
        Assert.Equal("<i>abc</i>", Js("return CalreNo_WebResources._EditorDocument.body.innerText;"));
        Type(Keys.Control + "y");
        Driver.FindElement(By.CssSelector("img[onclick*=\"'Design'\"]")).Click();
        Assert.True(Driver.FindElement(By.Id("mellevio_com_cn_editarea")).Displayed);
        Assert.Equal("<u>源码</u>", EditorHtml());
    }

    [Fact]
    public void UndoAndRedoByButtonsAndKeys()
    {
        Open();
        Type("abc");
        Select("body");
        Click("下划线");
        Click("撤消");
        // One undo removes only the underline and keeps the typed text.
        Assert.Equal("abc", EditorHtml());
        Click("恢复");
        Assert.Equal("<u>abc</u>", EditorHtml());
        Type(Keys.Control + "z");
        Assert.Equal("abc", EditorHtml());
        Type(Keys.Control + "y");
        Assert.Equal("<u>abc</u>", EditorHtml());
    }

    [Fact]
    public void ToolbarButtonLightsUnderTheMouse()
    {
        Open();
        var button = Driver.FindElement(By.CssSelector("img[alt='字体加粗']"));
        new Actions(Driver).MoveToElement(button).Perform();
        // Hovering adds the _over class, and moving onto the editor restores the plain class.
        Assert.Contains("calreno_toolbar_toolimg_over", button.GetAttribute("class"));
        new Actions(Driver).MoveToElement(Driver.FindElement(By.Id("editor_EditorWindow"))).Perform();
        Assert.Equal("calreno_toolbar_toolimg", button.GetAttribute("class"));
    }

    [Fact]
    public void ColourPanelColoursTheSelection()
    {
        Open();
        Type("红");
        Select("body");
        Click("字体颜色");
        Driver.FindElement(By.CssSelector("span[title='#FF0000']")).Click();
        // The colour picked as #FF0000 appears lower-cased in the font tag.
        Assert.Equal("<font color=\"#ff0000\">红</font>", EditorHtml());
        // Picking a colour also removes the panel.
        Assert.Empty(Driver.FindElements(By.ClassName("calreno_colorpanel")));
    }

    [Fact]
    public void TableIsInsertedEditedAndChanged()
    {
        Open();
        Menu("表格", "插入表格");
        InDialog(() => Driver.FindElement(By.Id("ok")).Click());
        // Accepting the dialog unchanged gives 2 rows of 2 cells.
        Assert.Equal(2, Count("tr"));
        Assert.Equal(4, Count("td"));
        Js("CalreNo_WebResources._EditorDocument.querySelector('td').textContent = '甲';");
        CaretInCell();
        Menu("表格", "在下方插入行");
        Menu("表格", "在左侧插入列");
        // Inserting a row below gives 3×2 = 6 cells, and a column to the left gives 3×3 = 9.
        Assert.Equal(9, Count("td"));
        // The new column sits left of the caret cell, so the marked text moves to cells[1] of row
        // 0.
        Assert.Equal("甲", Js("return CalreNo_WebResources._EditorDocument.querySelector('table').rows[0].cells[1].textContent;"));
        Menu("表格", "删除行");
        // Deleting the caret row leaves 2 rows × 3 columns = 6 cells.
        Assert.Equal(2, Count("tr"));
        Assert.Equal(6, Count("td"));
        CaretInCell();
        Menu("表格", "编辑表格");
        InDialog(() =>
        {
            // The edit dialog reads the current table, so it shows 3 columns.
            Assert.Equal("3", Driver.FindElement(By.Id("cols")).GetAttribute("value"));
            Driver.FindElement(By.Id("border")).Clear();
            Driver.FindElement(By.Id("border")).SendKeys("4");
            Driver.FindElement(By.Id("ok")).Click();
        });
        Assert.Equal(1, Count("table[border='4']"));
        // Changing the border leaves the cells as they were.
        Assert.Equal(6, Count("td"));
    }

    [Fact]
    public void FormControlMenuInsertsATextBox()
    {
        Open();
        Menu("插入表单控件", "文本框");
        Assert.Equal("<input type=\"text\">", EditorHtml());
    }

    [Fact]
    public void RightClickMenuCutsAndPastes()
    {
        Open();
        Type("剪切");
        Select("body");
        var editor = Driver.FindElement(By.Id("editor_EditorWindow"));
        new Actions(Driver).ContextClick(editor).Perform();
        MenuItem("剪切");
        // Cut empties the text, and the paste below restores it from the clipboard.
        Assert.Equal("", Js("return CalreNo_WebResources._EditorDocument.body.textContent;"));
        new Actions(Driver).ContextClick(editor).Perform();
        MenuItem("粘贴");
        Assert.Equal("剪切", EditorHtml());
    }

    [Fact]
    public void ImageDialogUploadsAndInserts()
    {
        Open();
        var gif = Path.Combine(Path.GetTempPath(), "calreno.gif");
        // A six-byte GIF header is enough for the upload to accept the file as a .gif.
        File.WriteAllBytes(gif, "GIF89a"u8.ToArray());
        Click("插入图片");
        InDialog(() =>
        {
            // The upload form is a frame nested inside the dialog frame, so ParentFrame returns to
            // the dialog rather than to the top page.
            Driver.SwitchTo().Frame("upframe");
            Driver.FindElement(By.Id("fuImg")).SendKeys(gif);
            Driver.FindElement(By.Id("btnUp")).Click();
            Driver.SwitchTo().ParentFrame();
            // The upload fills in the address and switches the choice to the network address.
            SiteFixture.Until(() => Driver.FindElement(By.Id("address")).GetAttribute("value") != "");
            Assert.True(Driver.FindElement(By.Id("net")).Selected);
            Driver.FindElement(By.Id("ok")).Click();
        });
        var src = (string)Js("return CalreNo_WebResources._EditorDocument.querySelector('img').getAttribute('src');");
        Assert.Matches("^/upimage/\\d+\\.gif$", src);
        // src is rooted with /, so it is appended as a string; Path.Combine would drop ExampleDir
        // for a rooted second part.
        Assert.True(File.Exists(site.ExampleDir + src));
    }

    [Fact]
    public void FileDialogLinksAnAddressAndSkipsAnEmptyOne()
    {
        Open();
        Click("上传文件");
        // Clicking ok with an empty address inserts nothing.
        InDialog(() => Driver.FindElement(By.Id("ok")).Click());
        Assert.Equal("", EditorHtml());
        Click("上传文件");
        InDialog(() =>
        {
            Driver.FindElement(By.Id("address")).SendKeys("/upfiles/说明.txt");
            Driver.FindElement(By.Id("ok")).Click();
        });
        // The link text is the part of the address after its last slash.
        Assert.Equal("<a href=\"/upfiles/说明.txt\">说明.txt</a>", EditorHtml());
    }

    [Fact]
    public void DisabledUploadLeavesOnlyTheAddress()
    {
        Open("Options");
        Click("插入图片");
        InDialog(() =>
        {
            // Options.aspx sets DisableFileUpload, so the local choice is disabled, the upload
            // frame is hidden and only the address remains.
            Assert.False(Driver.FindElement(By.Id("local")).Enabled);
            Assert.False(Driver.FindElement(By.Id("upframe")).Displayed);
            Assert.True(Driver.FindElement(By.Id("net")).Selected);
            Driver.FindElement(By.Id("ok")).Click();
        });
    }
}

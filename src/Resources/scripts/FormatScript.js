// Chromium 的 execCommand 没有的 IE 插入命令, 以 insertHTML 完成
var CalreNo_InsertHtml = {
    InsertFieldset: "<fieldset><legend>栏目</legend><br></fieldset>",
    InsertMarquee: "<marquee>滚动字幕</marquee>",
    InsertIFrame: "<iframe src=\"about:blank\"></iframe>",
    InsertInputRadio: "<input type=\"radio\">",
    InsertInputCheckbox: "<input type=\"checkbox\">",
    InsertInputText: "<input type=\"text\">",
    InsertSelectDropdown: "<select><option>选项</option></select>",
    InsertSelectListbox: "<select size=\"3\"><option>选项</option></select>",
    inserttextarea: "<textarea></textarea>",
    insertbutton: "<input type=\"button\" value=\"按钮\">"
};
var CalreNo_Clipboard = "";//浏览器不允许脚本粘贴时使用的剪贴板

// 聚焦编辑区, 没有选区时把光标放到末尾
function editorFocus() {
    var doc = CalreNo_WebResources._EditorDocument, sel = doc.getSelection();
    CalreNo_WebResources._EditorWindow.focus();
    if (!sel.rangeCount) {
        sel.selectAllChildren(doc.body);
        sel.collapseToEnd();
    }
    return doc;
}

// 选区所在(或选中)的元素
function getSelectedElement() {
    var doc = editorFocus(), range = doc.getSelection().getRangeAt(0), node = range.startContainer;
    if (node.nodeType == 1 && range.endContainer == node && range.endOffset - range.startOffset == 1) node = node.childNodes[range.startOffset];
    if (node.nodeType != 1) node = node.parentNode;
    return node == doc.body ? null : node;
}

// 对编辑区选区执行工具栏命令, 每次修改为一步历史
function formatEvent(command, showUI, value) {
    var doc = editorFocus(), sel = doc.getSelection();
    saveHistory();
    if (CalreNo_InsertHtml[command]) {
        doc.execCommand("insertHTML", false, CalreNo_InsertHtml[command]);
    } else if (command == "Unselect") {
        sel.removeAllRanges();
    } else if (command == "AbsolutePosition" || command == "forward" || command == "backward") {
        var element = getSelectedElement();
        if (!element) return;
        if (command == "AbsolutePosition") element.style.position = element.style.position == "absolute" ? "" : "absolute";
        else element.style.zIndex = (parseInt(element.style.zIndex) || 0) + (command == "forward" ? 1 : -1);//上移或下移一层
    } else {
        if (command == "cut" || command == "copy") {
            var div = doc.createElement("div");
            div.appendChild(sel.getRangeAt(0).cloneContents());
            CalreNo_Clipboard = div.innerHTML;
        }
        if (command == "CreateLink" && showUI) {
            value = prompt("请输入超链接地址:", "http://");
            if (!value) return;
        }
        if (!doc.execCommand(command, false, value) && command == "paste") doc.execCommand("insertHTML", false, CalreNo_Clipboard);
    }
    saveHistory();
}

// 颜色面板的回调: 背景色和字体颜色
function fontBgColor(color) {
    formatEvent("backColor", false, color);
}

function fontForeColor(color) {
    formatEvent("foreColor", false, color);
}

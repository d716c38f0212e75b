// 编辑历史: 每一步保存编辑区的 HTML (代码模式下为源码)
var CalreNo_History = { steps: [], index: -1 };

// 内容与当前一步不同时记为新的一步, 并丢弃可恢复的步骤
function saveHistory() {
    var history = CalreNo_History, html = getEditorHtml();
    if (history.steps[history.index] == html) return;
    history.steps.length = history.index + 1;
    history.steps.push(html);
    history.index++;
}

// 撤消 (-1) 或恢复 (1)
function goHistory(step) {
    var history = CalreNo_History;
    saveHistory();
    var index = history.index + step;
    if (index < 0 || index >= history.steps.length) return;
    history.index = index;
    var body = CalreNo_WebResources._EditorDocument.body;
    if (CalreNo_WebResources.editMode == "Html") body.innerText = history.steps[index]; else body.innerHTML = history.steps[index];
}

// 初始化编辑区: 控件以 window.onload = InitEditorContent 调用
function InitEditorContent() {
    var res = CalreNo_WebResources;
    var doc = res._EditorDocument = res._EditorWindow.document;
    var mode = res.editMode;
    doc.designMode = "on";
    doc.body.innerHTML = res.bodyStr;//载入控件的 Text
    res.editMode = "Design";
    mellevio_com_cn_ChangeEditMode(mode);//进入 EditMode 指定的模式
    doc.addEventListener("keydown", CalreNo_onkeydown);
    doc.addEventListener("contextmenu", function (e) {//右键菜单
        e.preventDefault();
        new Menu(e.clientX, e.clientY, res._EditorWindow.frameElement, "rightmenu");
    });
    saveHistory();//第一步历史
}

// 编辑区按键: Ctrl+Z 撤消, Ctrl+Y 恢复; 输入在词、行和编辑键处记为一步历史
function CalreNo_onkeydown(e) {
    if (e.ctrlKey && (e.keyCode == 90 || e.keyCode == 89)) {
        e.preventDefault();
        goHistory(e.keyCode == 90 ? -1 : 1);
    } else if (e.ctrlKey || e.key == " " || (e.key.length > 1 && ["Shift", "Alt", "CapsLock"].indexOf(e.key) < 0)) {
        saveHistory();
    }
}

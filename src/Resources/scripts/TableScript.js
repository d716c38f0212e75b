// 表格操作: 对光标所在单元格插入或删除行、列, 以及由 Table.html 插入或修改表格
var CalreNo_EditTable = null;//Table.html 正在编辑的表格

// 光标所在的单元格
function getSelectedCell() {
    var element = getSelectedElement();
    return element && element.closest("td,th");
}

// 对光标所在单元格执行表格操作, 作为一步历史
function tableAction(action) {
    var cell = getSelectedCell();
    if (!cell) return alert("请先把光标放在表格单元格中！");
    saveHistory();
    action(cell, cell.closest("table"));
    saveHistory();
}

function InsertTableRow(after) {
    tableAction(function (cell) {
        var row = cell.parentNode, newRow = row.cloneNode(true);
        for (var i = 0; i < newRow.cells.length; i++) newRow.cells[i].innerHTML = "&nbsp;";
        row.parentNode.insertBefore(newRow, after ? row.nextSibling : row);
    });
}

function DeleteTableRow() {
    tableAction(function (cell, table) {
        cell.parentNode.remove();
        if (!table.rows.length) table.remove();
    });
}

function InsertTableColumn(after) {
    tableAction(function (cell, table) {
        var index = cell.cellIndex + (after ? 1 : 0);
        for (var i = 0; i < table.rows.length; i++)
            table.rows[i].insertCell(Math.min(index, table.rows[i].cells.length)).innerHTML = "&nbsp;";
    });
}

function DeleteTableColumn() {
    tableAction(function (cell, table) {
        var index = cell.cellIndex;
        for (var i = 0; i < table.rows.length; i++)
            if (table.rows[i].cells[index]) table.rows[i].deleteCell(index);
        if (!table.rows[0].cells.length) table.remove();
    });
}

// 打开表格对话框; edit 为真时修改光标所在的表格
function ShowTableDialog(edit) {
    CalreNo_EditTable = null;
    if (edit) {
        var cell = getSelectedCell();
        if (!cell) return alert("请先把光标放在表格中！");
        CalreNo_EditTable = cell.closest("table");
    }
    ShowDialog(CalreNo_WebResources.Table, "300", "170");
}

// Table.html 确定时调用: 修改正在编辑的表格, 或返回新表格的 HTML
function applyTable(rows, cols, width, border, padding, spacing) {
    var table = CalreNo_EditTable || CalreNo_WebResources._EditorDocument.createElement("table");
    saveHistory();
    table.setAttribute("width", width);
    table.border = border;
    table.cellPadding = padding;
    table.cellSpacing = spacing;
    while (table.rows.length > rows) table.deleteRow(-1);
    while (table.rows.length < rows) table.insertRow(-1);
    for (var i = 0; i < table.rows.length; i++) {
        var row = table.rows[i];
        while (row.cells.length > cols) row.deleteCell(-1);
        while (row.cells.length < cols) row.insertCell(-1).innerHTML = "&nbsp;";
    }
    saveHistory();
    return CalreNo_EditTable ? "" : table.outerHTML;
}

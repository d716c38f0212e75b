// 弹出菜单的项目: [CalreNo_WebResources 中的图标, 文字, formatEvent 命令或函数]
var CalreNo_Menus = {
    tablemenu: [
        ["inserttable", "插入表格", function () { ShowTableDialog(false); }],
        ["edittable", "编辑表格", function () { ShowTableDialog(true); }],
        ["inserttablerowbefore", "在上方插入行", function () { InsertTableRow(false); }],
        ["inserttablerowafter", "在下方插入行", function () { InsertTableRow(true); }],
        ["deletetablerow", "删除行", function () { DeleteTableRow(); }],
        ["inserttablecolumnbefore", "在左侧插入列", function () { InsertTableColumn(false); }],
        ["inserttablecolumnafter", "在右侧插入列", function () { InsertTableColumn(true); }],
        ["deletetablecolumn", "删除列", function () { DeleteTableColumn(); }]
    ],
    lablemenu: [
        ["InsertInputRadio", "单选按钮", "InsertInputRadio"],
        ["InsertInputCheckbox", "复选框", "InsertInputCheckbox"],
        ["InsertInputText", "文本框", "InsertInputText"],
        ["InsertSelectDropdown", "下拉列表", "InsertSelectDropdown"],
        ["InsertSelectListbox", "列表框", "InsertSelectListbox"],
        ["inserttextarea", "多行文本框", "inserttextarea"],
        ["insertbutton", "按钮", "insertbutton"]
    ],
    rightmenu: [//编辑区的右键菜单
        ["cut", "剪切", "cut"],
        ["copy", "复制", "copy"],
        ["paste", "粘贴", "paste"],
        ["idelete", "删除", "delete"],
        ["selectAll", "全选", "SelectAll"]
    ]
};

// 在锚点元素位置加偏移处弹出名为 name 的菜单, 选择后或点击别处时关闭
function Menu(left, top, anchor, name) {
    var div = document.createElement("div");
    CalreNo_Menus[name].forEach(function (item) {
        var row = document.createElement("div");
        row.className = "calreno_menu_item";
        row.innerHTML = "<img src=\"" + CalreNo_WebResources[item[0]] + "\"/>" + item[1];
        row.onclick = function () {
            closePopup();
            if (typeof item[2] == "string") formatEvent(item[2]); else item[2]();
        };
        div.appendChild(row);
    });
    showPopup(div, left, top, anchor);
}

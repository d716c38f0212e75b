// 颜色面板: 点击颜色时以 "#rrggbb" 调用 callback 并关闭
var ColorSelectPanel = {
    colors: ["000000", "993300", "333300", "003300", "003366", "000080", "333399", "333333",
        "800000", "FF6600", "808000", "008000", "008080", "0000FF", "666699", "808080",
        "FF0000", "FF9900", "99CC00", "339966", "33CCCC", "3366FF", "800080", "999999",
        "FF00FF", "FFCC00", "FFFF00", "00FF00", "00FFFF", "00CCFF", "993366", "C0C0C0",
        "FF99CC", "FFCC99", "FFFF99", "CCFFCC", "CCFFFF", "99CCFF", "CC99FF", "FFFFFF"],

    show: function (left, top, callback, selected, anchor) {
        var div = document.createElement("div");
        div.className = "calreno_colorpanel";
        this.colors.forEach(function (color) {
            var cell = document.createElement("span");
            cell.className = "calreno_color";
            cell.title = "#" + color;
            cell.style.backgroundColor = cell.title;
            cell.onclick = function () {
                closePopup();
                callback(cell.title);
            };
            div.appendChild(cell);
        });
        showPopup(div, left, top, anchor);
    }
};

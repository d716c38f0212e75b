// 取得编辑区 HTML (代码模式下为用户编辑的源码)
function getEditorHtml() {
    var body = CalreNo_WebResources._EditorDocument.body;
    return CalreNo_WebResources.editMode == "Html" ? body.innerText : body.innerHTML;
}

// 保存前把编辑区内容编码放入隐藏域
function getEditorBody() {
    document.getElementsByName("mellevio_com_cn_CalreNo_content")[0].value = encodeURIComponent(getEditorHtml());
}

// 设计模式与代码模式切换
function mellevio_com_cn_ChangeEditMode(mode) {
    var res = CalreNo_WebResources, body = res._EditorDocument.body;
    if (res.editMode == mode) return;
    saveHistory();
    if (mode == "Html") {
        body.style.cssText = "white-space:pre-wrap;font-family:monospace;";
        body.innerText = body.innerHTML;
    } else {
        body.innerHTML = body.innerText;
        body.style.cssText = "";
    }
    res.editMode = mode;
    document.getElementById("mellevio_com_cn_editarea").style.display = mode == "Html" ? "none" : "block";
    var tabs = document.querySelectorAll("img[onclick^=mellevio_com_cn_ChangeEditMode]");//标记当前标签
    for (var i = 0; i < tabs.length; i++)
        tabs[i].parentNode.style.backgroundColor = tabs[i].getAttribute("onclick").indexOf(mode) > 0 ? "#cdcdcd" : "#f3f3f3";
    saveHistory();
}

// 工具栏按钮鼠标经过时加亮
function mellevio_com_cn_CalreNo_tiMouseOver() {
    window.event.target.classList.add("calreno_toolbar_toolimg_over");
}

function mellevio_com_cn_CalreNo_tiMouseOut() {
    window.event.target.classList.remove("calreno_toolbar_toolimg_over");
}

// 在锚点元素位置加偏移处弹出菜单或面板, 点击别处时关闭
function showPopup(div, left, top, anchor) {
    closePopup();
    var rect = anchor.getBoundingClientRect();
    div.className += " calreno_popup";
    div.style.left = rect.left + window.pageXOffset + parseInt(left) + "px";
    div.style.top = rect.top + window.pageYOffset + parseInt(top) + "px";
    div.onmousedown = function () { return false; };
    document.body.appendChild(div);
    CalreNo_WebResources.popup = div;
    document.addEventListener("mousedown", closePopup);
    CalreNo_WebResources._EditorDocument.addEventListener("mousedown", closePopup);
}

function closePopup(e) {
    var div = CalreNo_WebResources.popup;
    if (div && !(e && div.contains(e.target))) {
        div.parentNode.removeChild(div);
        CalreNo_WebResources.popup = null;
    }
}

// 在页面内编辑区上方打开对话框页面
function ShowDialog(url, width, height) {
    CloseDialog();
    var frame = document.createElement("iframe"), rect = CalreNo_WebResources._EditorWindow.frameElement.getBoundingClientRect();
    frame.id = "mellevio_com_cn_CalreNo_dialog";
    frame.src = url;
    frame.style.cssText = "position:absolute;z-index:1001;background:#f3f3f3;border:1px solid #808080;width:" + width + "px;height:" + height + "px;left:"
        + (rect.left + window.pageXOffset + 20) + "px;top:" + (rect.top + window.pageYOffset + 10) + "px;";
    document.body.appendChild(frame);
}

// 关闭对话框, 并把它返回的 HTML 插入编辑区光标处
function CloseDialog(html) {
    if (html) formatEvent("insertHTML", false, html);
    var frame = document.getElementById("mellevio_com_cn_CalreNo_dialog");
    if (frame) frame.parentNode.removeChild(frame);
}

// 上传对话框 (UploadImage/UploadFlash/UploadFile.html) 共用: 写出对话框的表单 (fields 为各自的字段), 从 s, f, a 参数载入 UploadImage.aspx
function InitUploadDialog(win, fields, makeHtml) {
    var doc = win.document, query = {};
    doc.body.innerHTML = "<style>body{margin:10px;font-size:12px;background:#f3f3f3;}div{margin:6px 0;}iframe{width:280px;height:26px;border:0;visibility:hidden;}</style>"
        + "<div><label><input type=\"radio\" name=\"source\" id=\"local\" checked=\"checked\" />从本机上传</label></div><iframe id=\"upframe\"></iframe>"
        + "<div><label><input type=\"radio\" name=\"source\" id=\"net\" />网络地址</label></div><div>地址: <input id=\"address\" style=\"width:260px;\" /></div>"
        + fields + "<div><button id=\"ok\">确定</button> <button id=\"cancel\">取消</button></div>";
    doc.getElementById("cancel").onclick = function () { CloseDialog(); };
    win.location.search.substring(1).split("&").forEach(function (pair) {
        var i = pair.indexOf("=");
        query[pair.substring(0, i)] = decodeURIComponent(pair.substring(i + 1));
    });
    win.initIframe = function () { doc.getElementById("upframe").style.visibility = "visible"; };
    win.uploaded = function (path) { doc.getElementById("address").value = path; };
    win.ClickRadio = function (id) { doc.getElementById(id).checked = true; };
    if (CalreNo_WebResources.disableFileUpload == "True") {//禁用上传时只能填写地址
        doc.getElementById("local").disabled = true;
        doc.getElementById("upframe").style.display = "none";
        win.ClickRadio("net");
    } else {
        doc.getElementById("upframe").src = query.a + "/UploadImage.aspx?s=" + encodeURIComponent(query.s) + "&f=" + encodeURIComponent(query.f);
    }
    doc.getElementById("ok").onclick = function () {
        var url = doc.getElementById("address").value.trim();
        CloseDialog(url ? makeHtml(url, doc) : "");
    };
}

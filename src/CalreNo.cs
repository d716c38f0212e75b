/*
 * Renders a WebForms rich-text editor control: a three-row toolbar of image buttons wired to
 * client script functions, an iframe editing area, mode switches, a save button and an inline
 * script that gives the client the current text and the embedded resource URLs. On each load the
 * control makes sure the image and file upload directories exist. It records each save-path and
 * type-list pair in application state, and writes an UploadImage.aspx page beside the current page
 * if none is there. That generated page refuses to save a file unless its query parameters match a
 * recorded pair. CreateChildControls puts script and style links into the page head and Render
 * emits the markup. On postback LoadPostData copies the edited HTML from a hidden field into the
 * view-state-backed Text, after which RaisePostDataChangedEvent raises Submit.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Text;
using System.Drawing.Text;
using System.Drawing;
using System.ComponentModel;

namespace mellevio.com.cn
{
    /// <summary>
    /// The page hands this control posted form data through IPostBackDataHandler only when the form
    /// contains a field named after UniqueID, which Render supplies as an empty hidden input.
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:CalreNo runat=server></{0}:CalreNo>")]
    public class CalreNo : Control, INamingContainer, IPostBackDataHandler
    {
        #region 事件

        /// <summary>
        /// Handlers receive the editor's decoded HTML through the event arguments.
        /// </summary>
        public delegate void CalreNoEventHandler(object sender, SubmitEventArgs e);

        /// <summary>
        /// Carries the submitted text; only a constructor sets it and the property is read-only
        /// afterwards.
        /// </summary>
        public class SubmitEventArgs : EventArgs
        {
            private string text;

            /// <summary>
            /// Leaves Text null; the single call in this class uses the string constructor instead.
            /// </summary>
            public SubmitEventArgs()
            {
            }

            public SubmitEventArgs(string Text)
            {
                this.text = Text;
            }

            public string Text
            {
                get { return text; }
            }
        }

        /// <summary>
        /// Raised by RaisePostDataChangedEvent, which the page calls whenever LoadPostData reports
        /// a change; LoadPostData always does, so a handler runs on each postback that reaches this
        /// control.
        /// </summary>
        public event CalreNoEventHandler Submit;

        /// <summary>
        /// Public, so a page can raise Submit itself; with no subscribers Submit is null and the
        /// call does nothing.
        /// </summary>
        public void OnSubmit(SubmitEventArgs e)
        {
            if (Submit != null)
            {
                Submit(this, e);
            }
        } 
        #endregion

        #region 资源引用

        /// <summary>
        /// Manifest names of embedded resources. GetWebResourceUrl turns each one into a
        /// WebResource.axd URL, and the resource has to be declared as a web resource of this
        /// assembly for that URL to serve it. The script names below are linked into the page head
        /// by CreateChildControls.
        /// </summary>
        public const string InitEditorScript = "mellevio.com.cn.Resources.scripts.InitEditorScript.js";
        public const string CalreNoScript = "mellevio.com.cn.Resources.scripts.CalreNoScript.js";
        public const string FormatScript = "mellevio.com.cn.Resources.scripts.FormatScript.js";
        public const string History = "mellevio.com.cn.Resources.scripts.History.js";
        public const string onkeydown = "mellevio.com.cn.Resources.scripts.onkeydown.js";
        public const string MenuScript = "mellevio.com.cn.Resources.scripts.MenuScript.js";
        public const string TableScript = "mellevio.com.cn.Resources.scripts.TableScript.js";
        public const string ColorSelectPanel = "mellevio.com.cn.Resources.scripts.ColorSelectPanel.js";
        
        /// <summary>
        /// Dialog pages opened from the third toolbar row; CreateToolbar appends the save path,
        /// type list and page directory to their resource URLs as query parameters.
        /// </summary>
        public const string UploadImage = "mellevio.com.cn.Resources.htmls.UploadImage.html";
        public const string UploadFlash = "mellevio.com.cn.Resources.htmls.UploadFlash.html";
        public const string UploadFile = "mellevio.com.cn.Resources.htmls.UploadFile.html";
        public const string Table = "mellevio.com.cn.Resources.htmls.Table.html";

        /// <summary>
        /// The style sheet is linked into the head; the images form the toolbar's left cap, its
        /// background and the separators drawn between button groups.
        /// </summary>
        public const string toolbarStyle = "mellevio.com.cn.Resources.styles.toolbarStyle.css";
        public const string separator_horizontal = "mellevio.com.cn.Resources.images.officeXP.separator_horizontal.gif";
        public const string toolbarback1 = "mellevio.com.cn.Resources.images.officeXP.toolbarback1.jpg";
        public const string toolbarback2 = "mellevio.com.cn.Resources.images.officeXP.toolbarback2.jpg";

        /// <summary>
        /// Images for the two mode-switch buttons drawn under the editing area by Render.
        /// </summary>
        public const string mode_design = "mellevio.com.cn.Resources.images.officeXP.mode_design.gif";
        public const string mode_html = "mellevio.com.cn.Resources.images.officeXP.mode_html.gif";
        public const string formmenu = "mellevio.com.cn.Resources.images.officeXP.formmenu.gif";

        /// <summary>
        /// Button images; CreateImgButton turns each into a floated div holding an img whose
        /// handlers call client functions.
        /// </summary>
        public const string bold = "mellevio.com.cn.Resources.images.officeXP.bold.gif";
        public const string italic = "mellevio.com.cn.Resources.images.officeXP.italic.gif";
        public const string underline = "mellevio.com.cn.Resources.images.officeXP.underline.gif";
        public const string strikethrough = "mellevio.com.cn.Resources.images.officeXP.strikethrough.gif";
        public const string subscript = "mellevio.com.cn.Resources.images.officeXP.subscript.gif";
        public const string superscript = "mellevio.com.cn.Resources.images.officeXP.superscript.gif";

        public const string justifyleft = "mellevio.com.cn.Resources.images.officeXP.justifyleft.gif";
        public const string justifycenter = "mellevio.com.cn.Resources.images.officeXP.justifycenter.gif";
        public const string justifyright = "mellevio.com.cn.Resources.images.officeXP.justifyright.gif";
        public const string justifyfull = "mellevio.com.cn.Resources.images.officeXP.justifyfull.gif";

        public const string cut = "mellevio.com.cn.Resources.images.officeXP.cut.gif";
        public const string copy = "mellevio.com.cn.Resources.images.officeXP.copy.gif";
        public const string paste = "mellevio.com.cn.Resources.images.officeXP.paste.gif";
        public const string delete = "mellevio.com.cn.Resources.images.officeXP.delete.gif";

        public const string undo = "mellevio.com.cn.Resources.images.officeXP.undo.gif";
        public const string redo = "mellevio.com.cn.Resources.images.officeXP.redo.gif";

        public const string insertorderedlist = "mellevio.com.cn.Resources.images.officeXP.insertorderedlist.gif";
        public const string insertunorderedlist = "mellevio.com.cn.Resources.images.officeXP.insertunorderedlist.gif";

        public const string indent = "mellevio.com.cn.Resources.images.officeXP.indent.gif";
        public const string outdent = "mellevio.com.cn.Resources.images.officeXP.outdent.gif";

        public const string BackColor = "mellevio.com.cn.Resources.images.officeXP.BackColor.gif";
        public const string ForeColor = "mellevio.com.cn.Resources.images.officeXP.ForeColor.gif";
        public const string removeformat = "mellevio.com.cn.Resources.images.officeXP.removeformat.gif";

        public const string unselect = "mellevio.com.cn.Resources.images.officeXP.unselect.gif";
        public const string selectAll = "mellevio.com.cn.Resources.images.officeXP.selectAll.gif";

        public const string AbsolutePosition = "mellevio.com.cn.Resources.images.officeXP.AbsolutePosition.gif";
        public const string forward = "mellevio.com.cn.Resources.images.officeXP.forward.gif";
        public const string backward = "mellevio.com.cn.Resources.images.officeXP.backward.gif";

        public const string createlink = "mellevio.com.cn.Resources.images.officeXP.createlink.gif";
        public const string unlink = "mellevio.com.cn.Resources.images.officeXP.unlink.gif";

        public const string insertimage = "mellevio.com.cn.Resources.images.officeXP.insertimage.gif";
        public const string uploadfile = "mellevio.com.cn.Resources.images.officeXP.uploadfile.gif";
        public const string uploadflash = "mellevio.com.cn.Resources.images.officeXP.uploadflash.gif";
        public const string InsertFieldset = "mellevio.com.cn.Resources.images.officeXP.InsertFieldset.gif";
        public const string InsertMarquee = "mellevio.com.cn.Resources.images.officeXP.InsertMarquee.gif";
        public const string InsertHorizontalRule = "mellevio.com.cn.Resources.images.officeXP.InsertHorizontalRule.gif";

        public const string InsertInputCheckbox = "mellevio.com.cn.Resources.images.officeXP.InsertInputCheckbox.gif";
        public const string InsertInputRadio = "mellevio.com.cn.Resources.images.officeXP.InsertInputRadio.gif";
        public const string InsertInputText = "mellevio.com.cn.Resources.images.officeXP.InsertInputText.gif";
        public const string InsertSelectDropdown = "mellevio.com.cn.Resources.images.officeXP.InsertSelectDropdown.gif";
        public const string InsertSelectListbox = "mellevio.com.cn.Resources.images.officeXP.InsertSelectListbox.gif";
        public const string inserttextarea = "mellevio.com.cn.Resources.images.officeXP.inserttextarea.gif";
        public const string insertbutton = "mellevio.com.cn.Resources.images.officeXP.insertbutton.gif";
        public const string InsertIFrame = "mellevio.com.cn.Resources.images.officeXP.InsertIFrame.gif";

        /// <summary>
        /// Several of these images are sent to client script only through InitWebResource, for
        /// menus that the linked scripts build on the client.
        /// </summary>
        public const string table = "mellevio.com.cn.Resources.images.officeXP.table.gif";
        public const string inserttable = "mellevio.com.cn.Resources.images.officeXP.inserttable.gif";
        public const string edittable = "mellevio.com.cn.Resources.images.officeXP.edittable.gif";

        public const string inserttablecolumn = "mellevio.com.cn.Resources.images.officeXP.inserttablecolumn.gif";
        public const string inserttablecolumnafter = "mellevio.com.cn.Resources.images.officeXP.inserttablecolumnafter.gif";
        public const string inserttablecolumnbefore = "mellevio.com.cn.Resources.images.officeXP.inserttablecolumnbefore.gif";
        public const string deletetablecolumn = "mellevio.com.cn.Resources.images.officeXP.deletetablecolumn.gif";

        public const string inserttablerow = "mellevio.com.cn.Resources.images.officeXP.inserttablerow.gif";
        public const string inserttablerowafter = "mellevio.com.cn.Resources.images.officeXP.inserttablerowafter.gif";
        public const string inserttablerowbefore = "mellevio.com.cn.Resources.images.officeXP.inserttablerowbefore.gif";
        public const string deletetablerow = "mellevio.com.cn.Resources.images.officeXP.deletetablerow.gif";

        #endregion

        #region 生成图片上传下载程序

        /// <summary>
        /// 创建文件上传程序
        /// </summary>
        public void CreateUpImageProgram()
        {
            // Server.MapPath("") maps the directory of the current request, so the upload page
            // lands beside the page hosting the editor. An existing file is never overwritten, so
            // a change to CreateProgramCode reaches a site only once the old UploadImage.aspx has
            // been deleted.
            if (!File.Exists(Page.Server.MapPath("") + "/" + "UploadImage.aspx"))
            {
                // Written with Encoding.Default, the machine's default code page, and append set
                // to false; the generated page contains Chinese messages, so how they come out
                // depends on that code page.
                StreamWriter sw = new StreamWriter(Page.Server.MapPath("") + "/" + "UploadImage.aspx", false, Encoding.Default);
                string programBody = CreateProgramCode();//生成上传文件的program body source.
                sw.WriteLine(programBody);//写入源码
                sw.Close();//关闭流
            }
        }

        /// <summary>
        /// 生成图片上传代码
        /// </summary>
        /// <returns></returns>
        public string CreateProgramCode()
        {
            // Builds the whole generated ASPX page as one long line. That page reads query
            // parameter f, the allowed extensions separated by |, and s, the save path. It checks
            // an upload against both and against application state, saves it under a tick-count
            // file name, and writes script back to the parent frame.
            string code = "";
            #region “初始化”
            code += "<%@ Page Language=\"C#\" %>";
            code += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
            // Everything from here to the closing script tag is server-side C# of the generated
            // page, so a literal closing script tag inside it would end the block early; the
            // generated code therefore writes "<&script>" and replaces & with / at run time.
            code += "<script runat=\"server\">";
            code += "string filter = \"\";";
            code += "string savePath=\"\";";
            code += "bool isUploaded=false;";
            #endregion
            #region “上传”
            code += "protected void btnUp_Click(object sender, EventArgs e)";
            code += "{";
            // The current tick count becomes the saved file name, giving names of the form
            // <ticks>.jpg, so the uploaded file name never becomes part of the stored path.
            code += "string ticks= System.DateTime.Now.Ticks.ToString();";
            code += "try{";
            // Takes the extension, dot included, from the last '.'; a name without a dot gives
            // LastIndexOf -1, Substring throws, and the catch below reports the failure.
            code += "string fileType = fuImg.FileName.Substring(fuImg.FileName.LastIndexOf(\".\"));";
            // Because && binds tighter than ||, this rejects the upload when no rendering control
            // registered the key built from s and f, or when the extension is neither listed nor
            // covered by *.*. With the defaults, s=~/upimage and f=.gif|.bmp|.jpg|.png rebuild the
            // key that OnLoad registers, and a .png file passes.
            code += "if (Application[\"CalreNo\" + savePath + \"|\" + Request.QueryString[\"f\"]] == null || Array.IndexOf(filter.Split('|'), fileType.ToLower()) < 0 && Array.IndexOf(filter.Split('|'), \"*.*\") < 0) throw new Exception(\"文件类型或保存位置无效\");";
            // The target directory is the one the control's OnLoad created from the same save
            // path.
            code += "fuImg.SaveAs(Server.MapPath(savePath)+\"/\"+ticks+fileType);";
            code += "Response.Write(\"<script>parent.uploaded(\\\"\"+((Server.MapPath(savePath).Replace(Request.PhysicalApplicationPath, \"\\\\\").Replace(\"\\\\\",\"\\\\\\\\\")+\"\\\\\\\\\"+ticks+fileType).Replace(\"\\\\\\\\\",\"/\"))+\"\\\");<&script>\".Replace(\"&\",\"/\"));";
            // Read by the inline block at the end of the generated page, which notifies the parent
            // and clears the flag.
            code += "isUploaded=true;";
            code += "}catch(Exception ex){";
            // The failure alert shows the exception message with the application's physical root
            // stripped out; $n is swapped for the JavaScript newline escape only after the whole
            // string is built.
            code += "Response.Write((\"<script>alert(\\\"文件上传失败！$n \"+(ex.Message).Replace(Request.PhysicalApplicationPath, \"\\\\\").Replace(\"\\\\\",\"\\\\\\\\\")+\"\\\");<&script>\".Replace(\"&\",\"/\")).Replace(\"$n\",\"\\\\n\"));";
            code += "}}";

            #endregion
            #region “页面加载”
            code += "protected void Page_Load(object sender, EventArgs e)";
            code += " {";
            // Both parameters are read on every request; Page_Load runs before the button's click
            // handler, so the handler always sees them.
            code += "filter = this.Request.QueryString[\"f\"];";
            code += "savePath = this.Request.QueryString[\"s\"];";
            // A missing or blank f falls back to a built-in list; otherwise the list is lowercased
            // so it compares with the lowercased extension regardless of case. The
            // application-state key in the click handler still uses f exactly as it was sent.
            code += "if (filter == null || filter.Trim().Length < 1){filter = \".txt|.rar|.jpg|.bmp|.gif\";}else { filter = filter.ToLower(); };";
            // The helper's string ends in "<script>", and replacing "script>" turns that into the
            // closing tag; the opening tag ends with a quote before its >, so it is left alone.
            code += "this.ClientScript.RegisterClientScriptBlock(this.GetType(), \"checkFileType\", CreateCheckFileTypeScript().Replace(\"script>\", \"/script>\"));";
            // The client check runs first, and a false result cancels the postback.
            code += "this.btnUp.Attributes.Add(\"onclick\", \"return isValidFile();\");";
            code += "}";
            #endregion

            #region “图片类型验证脚本”
            // Emits isValidFile, which lowercases the extension of the chosen path and accepts it
            // when it equals a filter entry or an entry is *.*, otherwise alerting with the
            // allowed list. JavaScriptStringEncode keeps quotes in the filter from ending the
            // string literal.
            code += "protected string CreateCheckFileTypeScript()";
            code += " {";
            code += "string str = \"\";";
            code += "str += \"<script language=\\\"javascript\\\" type=\\\"text/javascript\\\">\";";

            code += "str += \"function isValidFile(){\";";
            code += "str += \"var pathstr = document.getElementById(\\\"fuImg\\\").value;\";";
            code += "str += \"var len = pathstr.length;\";";

            code += "str += \"var index = pathstr.lastIndexOf(\\\".\\\");\";";
            code += "str += \"var currentFileType = (pathstr.substring(index, len)).toLowerCase();\";";
            code += "str += \"var filter =\\\"\"+HttpUtility.JavaScriptStringEncode(filter)+\"\\\";\";";

            code += "str += \"var types = filter.split(\\\"|\\\");\";";

            code += "str += \"for(var i = 0 ; i < types.length ; i++){\";";
            code += "str += \"if(types[i]==currentFileType||types[i]==\\\"*.*\\\") {return true;}}\";";
            code += "str += \"alert(\\\"文件类型无效，请重新选择！\\\\n\\\"+filter);\";";
            // Also assigns parent.initIframe to window.onload, so the hosting frame's function
            // runs once this page has loaded.
            code += "str += \"return false;}window.onload=parent.initIframe<script>\";"; 

            code += " return str;";
            code += "}";
            code += "</script>";
            #endregion
            #region “页面HTML”
            code += "<html xmlns=\"http://www.w3.org/1999/xhtml\" >";
            code += "<head runat=\"server\">";
            code += " <title>上传图片</title>";
            code += "<style type=\"text/css\">";
            code += "body{margin-top:0px;margin-left:0px;}";
            code += "input{height:20px;}";
            code += "</style>";
            code += "</head>";
            code += "<body>";
            code += "<form id=\"myform\" runat=\"server\">";
            code += "<div>";
            // fuImg and btnUp are the IDs that the click handler, the Page_Load wiring and the
            // client check all refer to.
            code += "<asp:FileUpload ID=\"fuImg\"  style=\"width:220px;height:20px;\" runat=\"server\" />";
            code += "<asp:Button ID=\"btnUp\"  runat=\"server\"  style=\"width:40px;height:20px;\" Text=\"上传\"  OnClick=\"btnUp_Click\"/>";
            code += "</div>";
            code += "</form>";
            code += "</body>";
            code += "</html>";
            // Runs after the markup; after a successful upload it calls parent.ClickRadio("net")
            // and resets the flag.
            code += "<%if(isUploaded){Page.Response.Write(\"<script>parent.ClickRadio(\\\"net\\\");<&script>\".Replace(\"&\",\"/\"));isUploaded=false;}%>";
            #endregion
            return code;
        }
        #endregion

        #region 控件属性

        /// <summary>
        /// Starting mode, passed to the client by name in InitWebResource; Render draws both mode
        /// buttons whatever this is set to.
        /// </summary>
        private EditMode editMode = EditMode.Design;
        /// <summary>
        /// 编辑模式
        /// </summary>
        [Category("外观")]
        [Description("控件模式")]
        [TypeConverter(typeof(EnumConverter))]
        public EditMode EditMode
        {
            get { return editMode; }
            set { editMode = value; }
        }

        /// <summary>
        /// Used as the width of the outer div, the toolbar table and the iframe; the string goes
        /// into the markup unchanged, so any CSS length such as 100% or 600px works.
        /// </summary>
        private string editingAreaWidth = "600px";
        /// <summary>
        /// 文本编辑区域宽度
        /// </summary>
        [Category("外观")]
        [DefaultValue("100%")]
        [Description("控件编辑区大小(例:100%,100px)")]
        public string EditingAreaWidth
        {
            get { return editingAreaWidth; }
            set { editingAreaWidth = value; }
        }

        /// <summary>
        /// Sets only the iframe height and is passed through to the markup the same way as the
        /// width.
        /// </summary>
        private string editingAreaHeight = "300px";
        /// <summary>
        /// 文本编辑区域高度
        /// </summary>
        [Category("外观")]
        [DefaultValue("100%")]
        [Description("控件编辑区大小(例:100%,100px)")]
        public string EditingAreaHeight
        {
            get { return editingAreaHeight; }
            set { editingAreaHeight = value; }
        }

        /// <summary>
        /// 文本编辑区域
        /// </summary>
        [Bindable(true)]
        [Category("数据")]
        [DefaultValue("")]
        [Localizable(true)]
        [Description("编辑区HTML文本")]
        public string Text
        {
            // View state holds the URL-encoded form, so reads decode it; a missing entry reads as
            // an empty string.
            get
            {
                string text = (string)ViewState["Text"];
                return (text == null) ? string.Empty : HttpUtility.UrlDecode(text);
            }

            set
            {
                // UrlEncode writes spaces as +, which decodeURIComponent on the client leaves as
                // +, so they become %20: "a b" encodes to "a+b" and is stored as "a%20b". The
                // null-conditional keeps a null encode result from throwing, and the getter then
                // reports an empty string.
                ViewState["Text"] = HttpUtility.UrlEncode(value)?.Replace("+", "%20");//存为客户端 decodeURIComponent 可解的编码
            }
        }

        /// <summary>
        /// Reaches the client only as the text True or False through InitWebResource; the server
        /// still renders the upload buttons and still writes the upload page.
        /// </summary>
        private bool disableFileUpload = false;
        /// <summary>
        /// 是否禁用文件上传
        /// </summary>
        [Bindable(false)]
        [DefaultValue(false)]
        [Description("是否关闭文件上传功能")]
        [Themeable(true)]
        public bool DisableFileUpload
        {
            get { return disableFileUpload; }
            set { disableFileUpload = value; }
        }

        /// <summary>
        /// Extensions with leading dots separated by |, or *.* for any. The value is sent as f to
        /// the UploadImage and UploadFlash dialogs and also forms part of the application-state
        /// key, so the generated page checks uploads against exactly these entries.
        /// </summary>
        private string imageFileType = ".gif|.bmp|.jpg|.png";
        /// <summary>
        /// 上传文件类型 
        /// </summary>
        [Bindable(true)]
        [Category("上传设置")]
        [DefaultValue(".gif|.bmp|.jpg|.png")]
        [Localizable(true)]
        [Description("图片文件类型(所有文件设置为*.*)")]
        public string ImageFileType
        {
            get { return imageFileType; }
            set { imageFileType = value; }
        }

        /// <summary>
        /// Same format; used by the file upload dialog and by its own application-state key.
        /// </summary>
        private string fileType = ".rar|.gif|.bmp|.jpg|.png|.txt|.chm";
        /// <summary>
        /// 上传文件类型 
        /// </summary>
        [Bindable(true)]
        [Category("上传设置")]
        [DefaultValue(".rar|.gif|.bmp|.jpg|.png|.txt|.chm")]
        [Localizable(true)]
        [Description("文件类型(所有文件设置为*.*)")]
        public string FileType
        {
            get { return fileType; }
            set { fileType = value; }
        }

        /// <summary>
        /// 图片上传到服务器路径
        /// </summary>
        private string imageFileSavePath = "~/upimage";
        /// <summary>
        /// Passed as s to the image dialogs and mapped by InitImageFileSavePath; it is also part of
        /// the application-state key, so the generated page accepts only this exact text.
        /// </summary>
        [Bindable(true)]
        [Category("上传设置")]
        [DefaultValue("~/upimage")]
        [Localizable(true)]
        [Description("图片保存位置(以~或~/开头的地址为绝对地址，否则为相对地址。如:“~/upimage”为网站根目录下的upimage目录)")]
        public string ImageFileSavePath
        {
            get { return imageFileSavePath; }
            // Trims whitespace, so assigning null throws a NullReferenceException here.
            set { imageFileSavePath = value.Trim(); }
        }

        /// <summary>
        /// 文件上传到服务器路径
        /// </summary>
        private string fileSavePath = "~/upfiles";
        /// <summary>
        /// Passed as s to the file dialog and combined with FileType into the second
        /// application-state key.
        /// </summary>
        [Bindable(true)]
        [Category("上传设置")]
        [DefaultValue("~/upfiles")]
        [Localizable(true)]
        [Description("文件保存位置(以~或~/开头的地址为绝对地址，否则为相对地址。如:“~/upfiles”为网站根目录下的upfiles目录)")]
        public string FileSavePath
        {
            get { return fileSavePath; }
            // Trimmed on assignment as well, so a null value throws here.
            set { fileSavePath = value.Trim(); }
        }

        /// <summary>
        /// 初始话保存图片目录(如不存在，则创建)
        /// </summary>
        protected void InitImageFileSavePath()
        {
            // MapPath throws for paths it cannot map, such as ones outside the application. Any
            // failure is written into the response instead of being rethrown, so the rest of the
            // page still renders, with the message at the top of the output.
            try
            {
                string AbsoluteImagePath = Page.Server.MapPath(ImageFileSavePath);
                if (!Directory.Exists(AbsoluteImagePath))
                {
                    // CreateDirectory also creates any missing parent directories.
                    Directory.CreateDirectory(AbsoluteImagePath);
                }
            }
            catch (Exception e)
            {
                Page.Response.Write("图片保存目录设置有错误，请检测您的设置！<br/>" + e.Message);
            }
        }

        /// <summary>
        /// 初始话保存文件目录(如不存在，则创建)
        /// </summary>
        protected void InitFileSavePath()
        {
            // Same steps as InitImageFileSavePath, applied to FileSavePath.
            try
            {
                string AbsoluteFilePath = Page.Server.MapPath(FileSavePath);
                if (!Directory.Exists(AbsoluteFilePath))
                {
                    Directory.CreateDirectory(AbsoluteFilePath);
                }
            }
            catch (Exception e)
            {
                Page.Response.Write("文件保存目录设置有错误，请检测您的设置！<br/>" + e.Message);
            }
        }

        /// <summary>
        /// Backs EditorStyle; the image resource names above all point at the officeXP set.
        /// </summary>
        public EditorStyles editorStyle = EditorStyles.officeXP;
        /// <summary>
        /// Directory part of the request path, set in OnLoad and sent to each upload dialog as the
        /// a parameter. It stays empty until OnLoad runs, so CreateToolbar only gets the right
        /// value when it runs after load.
        /// </summary>
        private string urlPath = "";
        /// <summary>
        /// 编辑器外观
        /// </summary>
        [Category("外观")]
        [Description("控件样式")]
        [TypeConverter(typeof(EnumConverter))]
        public EditorStyles EditorStyle
        {
            get { return editorStyle; }
            set { editorStyle = value; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 加载客户端脚本
        /// </summary>
        /// <param name="ScriptPath"></param>
        /// <returns></returns>
        protected string GetScript(string ScriptPath)
        {
            //加载客户端脚本
            string scriptUrl = Page.ClientScript.GetWebResourceUrl(this.GetType(), ScriptPath);
            // Wraps the WebResource.axd URL in a script tag for insertion into the page head.
            return String.Format(@"<script src='{0}' type='text/javascript'></script>", scriptUrl);
        }

        protected string GetWebResourceUri(string WebResource)
        {
            // GetWebResourceUri, GetHtml and GetImage all return the same resource URL; the names
            // only say what kind of resource is meant.
            return Page.ClientScript.GetWebResourceUrl(this.GetType(), WebResource);
        }

        protected string GetStyle(String StylePath)
        {
            //加载样式表
            string styleUrl = Page.ClientScript.GetWebResourceUrl(this.GetType(), StylePath);
            // Wraps the resource URL in a stylesheet link tag.
            return String.Format("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\"/>", styleUrl);
        }

        protected string GetHtml(String HtmlPath)
        {
            //获取页面资源地址
            return Page.ClientScript.GetWebResourceUrl(this.GetType(), HtmlPath);
        }

        protected string GetImage(string path)
        {
            return Page.ClientScript.GetWebResourceUrl(this.GetType(), path);
        }

        #region [创建工具栏]

        /// <summary>
        /// 创建工具栏
        /// </summary>
        /// <returns></returns>
        protected string CreateToolbar()
        {
            // Builds a table of three rows; each row is a 6-pixel left cap cell followed by a cell
            // of floated buttons. The handlers call client functions such as formatEvent,
            // goHistory, ShowDialog, Menu and ColorSelectPanel.show from the linked scripts, so a
            // rename on either side silently breaks that button.
            StringBuilder strbuilder = new StringBuilder();

            strbuilder.Append("<table id=\"mellevio_com_cn_editarea\" style=\"display:block;\" width=\"" + EditingAreaWidth + "\"  cellspacing=\"0\" border=\"0\" cellpadding=\"0\">");
            #region 第一行工具栏
            strbuilder.Append("<tr>");//第一行工具栏
            strbuilder.Append("<td width=\"6\" height=\"28\" background=\"" + GetImage(toolbarback1) + "\"></td>");//工具栏左侧起始矩形
            strbuilder.Append("<td background=\"" + GetImage(toolbarback2) + "\">");//工具栏背景
            #region 第一行控件

            strbuilder.Append("<div class=\"calreno_toolbar_tooldiv\" style=\"float:left;\">");
            // The first option has no value attribute, so choosing it passes its own caption text
            // to FontName; every other option passes the family name in its value.
            strbuilder.Append("<select title=\"字体\" name=\"FontFamily\"  onchange=\"formatEvent('FontName',true,this[this.selectedIndex].value)\">");
            strbuilder.Append("<option selected=\"selected\">字体</option>");
            strbuilder.Append("<option value=\"宋体\">宋体</option>");
            strbuilder.Append("<option value=\"黑体\">黑体</option>");
            strbuilder.Append("<option value=\"楷体_GB2312\">楷体</option>");
            strbuilder.Append("<option value=\"仿宋_GB2312\">仿宋</option>");
            strbuilder.Append("<option value=\"隶书\">隶书</option>");
            strbuilder.Append("<option value=\"幼圆\">幼圆</option>");
            strbuilder.Append("<option value=\"新宋体\">新宋体</option>");
            strbuilder.Append("<option value=\"细明体\">细明体</option>");
            strbuilder.Append("<option value=\"Arial\">Arial</option>");
            strbuilder.Append("<option value=\"Arial Black\">Arial Black</option>");
            strbuilder.Append("<option value=\"Arial Narrow\">Arial Narrow</option>");
            strbuilder.Append("<option value=\"Bradley Hand ITC\">Bradley Hand ITC</option>");
            strbuilder.Append("<option value=\"Brush Script\tMT\">Brush Script MT</option>");
            strbuilder.Append("<option value=\"Century Gothic\">Century Gothic</option>");
            strbuilder.Append("<option value=\"Comic Sans MS\">Comic Sans MS</option>");
            strbuilder.Append("<option value=\"Courier\">Courier</option>");
            strbuilder.Append("<option value=\"Courier New\">Courier New</option>");
            strbuilder.Append("<option value=\"MS Sans Serif\">MS Sans Serif</option>");
            strbuilder.Append("<option value=\"Script\">Script</option>");
            strbuilder.Append("<option value=\"System\">System</option>");
            strbuilder.Append("<option value=\"Times New Roman\">Times New Roman</option>");
            strbuilder.Append("<option value=\"Viner Hand ITC\">Viner Hand ITC</option>");
            strbuilder.Append("<option value=\"Verdana\">Verdana</option>");
            strbuilder.Append("<option value=\"Wide Latin\">Wide Latin</option>");
            strbuilder.Append("<option value=\"Wingdings\">Wingdings</option>");
            strbuilder.Append("</select>");
            strbuilder.Append("</div>");//字体div结束

            strbuilder.Append("<div class=\"calreno_toolbar_tooldiv\" style=\"float:left;\">");
            // The values 1 to 7 are the HTML font-size steps and are passed as the FontSize
            // argument.
            strbuilder.Append("<select title=\"字号\" style=\"width:50px;\"  name=\"font-size\" onchange=\"formatEvent('FontSize',true,this[this.selectedIndex].value)\">");
            strbuilder.Append("<option value=\"1\">1</option>");
            strbuilder.Append("<option value=\"2\">2</option>");
            strbuilder.Append("<option value=\"3\">3</option>");
            strbuilder.Append("<option value=\"4\">4</option>");
            strbuilder.Append("<option value=\"5\">5</option>");
            strbuilder.Append("<option value=\"6\">6</option>");
            strbuilder.Append("<option value=\"7\">7</option>");
            strbuilder.Append("</select>");
            strbuilder.Append("</div>");//字体大小div结束

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            // Bold passes false as an explicit second argument, while the other formatting buttons
            // in this row omit it.
            strbuilder.Append(CreateImgButton(bold, "字体加粗", "onclick=\"formatEvent('bold',false);\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(underline, "下划线", "onclick=\"formatEvent('underline');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(italic, "斜体", "onclick=\"formatEvent('italic');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(strikethrough, "删除线", "onclick=\"formatEvent('strikethrough');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(subscript, "下标", "onclick=\"formatEvent('subscript');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(superscript, "上标", "onclick=\"formatEvent('superscript');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            strbuilder.Append(CreateImgButton(justifyleft, "左对齐", "onclick=\"formatEvent('justifyleft');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(justifycenter, "居中", "onclick=\"formatEvent('justifycenter');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(justifyright, "右对齐", "onclick=\"formatEvent('justifyright');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(justifyfull, "分散对齐", "onclick=\"formatEvent('justifyfull');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            #endregion
            strbuilder.Append("</td>");//第一行工具栏端点
            strbuilder.Append("</tr>");//结束
            #endregion
            #region 第二行工具栏
            strbuilder.Append("<tr>");//第二行工具栏
            strbuilder.Append("<td width=\"6\" height=\"28\" background=\"" + GetImage(toolbarback1) + "\"></td>");//工具栏左侧起始矩形
            strbuilder.Append("<td background=\"" + GetImage(toolbarback2) + "\">");//工具栏背景
            #region 第二行控件

            strbuilder.Append(CreateImgButton(cut, "剪取", "onclick=\"formatEvent('cut');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(copy, "复制", "onclick=\"formatEvent('copy');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(paste, "粘贴", "onclick=\"formatEvent('paste');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(delete, "删除", "onclick=\"formatEvent('delete');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            // History moves back one step with -1 and forward one step with 1.
            strbuilder.Append(CreateImgButton(undo, "撤消", "onclick=\"goHistory(-1);\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(redo, "恢复", "onclick=\"goHistory(1);\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            strbuilder.Append(CreateImgButton(insertorderedlist, "编号列表", "onclick=\"formatEvent('insertorderedlist');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(insertunorderedlist, "项目列表", "onclick=\"formatEvent('insertunorderedlist');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateImgButton(indent, "增加缩进", "onclick=\"formatEvent('indent');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(outdent, "减少缩进", "onclick=\"formatEvent('outdent');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            // Both colour buttons open the colour panel below the button, using its offsetHeight
            // as the offset; they differ only in passing fontBgColor or fontForeColor.
            strbuilder.Append(CreateImgButton(BackColor, "背景颜色", "onclick=\"ColorSelectPanel.show('0',this.offsetHeight,fontBgColor,null,this);\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(ForeColor, "字体颜色", "onclick=\"ColorSelectPanel.show('0',this.offsetHeight,fontForeColor,null,this);\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(removeformat, "清除格式", "onclick=\"formatEvent('removeformat');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            strbuilder.Append(CreateImgButton(selectAll, "全选", "onclick=\"formatEvent('SelectAll');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(unselect, "取消选取", "onclick=\"formatEvent('Unselect');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            // AbsolutePosition and CreateLink pass true as a third argument, unlike the plain
            // formatting buttons.
            strbuilder.Append(CreateImgButton(AbsolutePosition, "相对绝对位置", "onclick=\"formatEvent('AbsolutePosition',false,true);\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(forward, "上移一层", "onclick=\"formatEvent('forward');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(backward, "下移一层", "onclick=\"formatEvent('backward');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            #endregion

            strbuilder.Append("</td>");//第二行工具栏端点
            strbuilder.Append("</tr>");//结束
            #endregion
            #region 第三行工具栏
            strbuilder.Append("<tr>");//第三行工具栏
            strbuilder.Append("<td width=\"6\" height=\"28\" background=\"" + GetImage(toolbarback1) + "\"></td>");//工具栏左侧起始矩形
            strbuilder.Append("<td background=\"" + GetImage(toolbarback2) + "\">");//工具栏背景
            #region 第三行控件
            // The dialog URL is the resource URL with s, f and a appended using &, because a
            // WebResource.axd URL already has a query string. The values are not URL-encoded, so
            // defaults produce &s=~/upimage&f=.gif|.bmp|.jpg|.png as written.
            strbuilder.Append(CreateImgButton(insertimage, "插入图片", "onclick=\"ShowDialog('" + GetHtml(UploadImage) + "&s=" + ImageFileSavePath + "&f=" + ImageFileType + "&a=" + urlPath + "','370','310');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            // This dialog reuses the image save path and type list, so it shares the image
            // application-state key.
            strbuilder.Append(CreateImgButton(uploadflash, "插入Flash", "onclick=\"ShowDialog('" + GetHtml(UploadFlash) + "&s=" + ImageFileSavePath + "&f=" + ImageFileType + "&a=" + urlPath + "','370','310');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            // File uploads use FileSavePath and the fileType field and open a shorter dialog, 370
            // by 210.
            strbuilder.Append(CreateImgButton(uploadfile, "上传文件", "onclick=\"ShowDialog('" + GetHtml(UploadFile) + "&s=" + FileSavePath + "&f=" + fileType + "&a=" + urlPath + "','370','210');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            // These two buttons open client-side menus identified as tablemenu and lablemenu,
            // positioned below the button.
            strbuilder.Append(CreateImgButton(table, "表格", "onclick=\"new Menu('0',this.offsetHeight,this,'tablemenu');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(formmenu, "插入表单控件", "onclick=\"new Menu('0',this.offsetHeight,this,'lablemenu');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateImgButton(InsertFieldset, "插入栏目", "onclick=\"formatEvent('InsertFieldset');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(InsertMarquee, "插入滚动字幕", "onclick=\"formatEvent('InsertMarquee');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(InsertIFrame, "插入嵌入网页", "onclick=\"formatEvent('InsertIFrame');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(InsertHorizontalRule, "插入横线", "onclick=\"formatEvent('InsertHorizontalRule');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            strbuilder.Append(CreateSeparator_horizontal(separator_horizontal));//输出分割符

            strbuilder.Append(CreateImgButton(createlink, "创建超链接", "onclick=\"formatEvent('CreateLink',true,true);\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));
            strbuilder.Append(CreateImgButton(unlink, "断开超链接", "onclick=\"formatEvent('unlink');\" onmouseover=\"mellevio_com_cn_CalreNo_tiMouseOver();\" onmouseout=\"mellevio_com_cn_CalreNo_tiMouseOut();\""));

            #endregion
            strbuilder.Append("</td>");//第三行工具栏端点
            strbuilder.Append("</tr>");//结束
            #endregion

            strbuilder.Append("</table>");

            return strbuilder.ToString();
        }

        /// <summary>
        /// 创建工具栏分割符
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private string CreateSeparator_horizontal(string imagePath)
        {
            // The separator image is wrapped in its own floated div so it lines up with the
            // buttons.
            return "<div style=\"padding:3px 0 3px 0;float:left;\"><img src=\"" + GetImage(imagePath) + "\" /></div>";
        }

        /// <summary>
        /// 创建图片按钮
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="clientEvent"></param>
        /// <returns></returns>
        private string CreateImgButton(string imagePath, string clientEvent)
        {
            // This overload emits no alt attribute; the three-argument overload, used throughout
            // CreateToolbar, adds the Chinese label as alt.
            return "<div class=\"calreno_toolbar_tooldiv\" style=\"float:left;\"><img " + clientEvent + " class=\"calreno_toolbar_toolimg\" src=\"" + GetImage(imagePath) + "\" /></div>";
        }

        /// <summary>
        /// 创建图片按钮
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="alt"></param>
        /// <param name="clientEvent"></param>
        /// <returns></returns>
        private string CreateImgButton(string imagePath, string alt, string clientEvent)
        {
            return "<div class=\"calreno_toolbar_tooldiv\" style=\"float:left;\"><img " + clientEvent + " alt=\"" + alt + "\" class=\"calreno_toolbar_toolimg\" src=\"" + GetImage(imagePath) + "\" /></div>";
        }

        /// <summary>
        /// 创建图片按钮
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="divClassName"></param>
        /// <param name="imgClassName"></param>
        /// <param name="clientEvent"></param>
        /// <returns></returns>
        private string CreateImgButton(string imagePath, string divClassName, string imgClassName, string clientEvent)
        {
            // Takes caller-supplied div and img classes instead of the toolbar classes, and keeps
            // float:left.
            return "<div class=\"" + divClassName + "\" style=\"float:left;\"><img " + clientEvent + " class=\"" + imgClassName + "\" src=\"" + GetImage(imagePath) + "\" /></div>";
        }

        /// <summary>
        /// 创建图片按钮
        /// </summary>
        /// <param name="imagePath"></param>
        /// <param name="divClassName"></param>
        /// <param name="imgClassName"></param>
        /// <param name="style"></param>
        /// <param name="clientEvent"></param>
        /// <returns></returns>
        private string CreateImgButton(string imagePath, string divClassName, string imgClassName, string style, string clientEvent)
        {
            // Like the previous overload, but the whole div style is supplied by the caller, so
            // float:left appears only if it is passed in.
            return "<div class=\"" + divClassName + "\" style=\"" + style + "\"><img " + clientEvent + " class=\"" + imgClassName + "\" src=\"" + GetImage(imagePath) + "\" /></div>";
        }
        #endregion

        /// <summary>
        /// 获取本机所有字体并且输出HTML源码
        /// </summary>
        /// <returns></returns>
        private string GetFontOption()
        {
            // Builds one option per font family installed on the server machine, not in the
            // visitor's browser, by appending to a string in a loop.
            string optionHtml = "";

            InstalledFontCollection fonts = new InstalledFontCollection();/////已安装的字体集合
            foreach (FontFamily font in fonts.Families)
            {
                optionHtml += string.Format("<option value=\"{0}\">{0}</option>", font.Name);
            }

            return optionHtml;
        }

        /// <summary>
        /// 在绘制服务器控件之前发生
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // Only defers to the base class.
            base.OnPreRender(e);
        }

        /// <summary>
        /// 创建CalreNo控件
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder strbuilder = new StringBuilder();
            // The outer div carries the style class from the linked style sheet and the editing
            // width.
            strbuilder.Append("<div class=\"calreno_controlStyle\"  width=\"" + EditingAreaWidth + "\">");
            strbuilder.Append(CreateToolbar());//创建工具栏

            // This field has a fixed name; the client fills it with the edited HTML and
            // LoadPostData reads it back.
            strbuilder.Append("<input type=\"hidden\"  name=\"mellevio_com_cn_CalreNo_content\" value=\"\"/>");
            // An empty field named after UniqueID; its presence in the post is what makes the page
            // call LoadPostData.
            strbuilder.Append("<input type=\"hidden\" name=\"" + UniqueID + "\" value=\"\"/>");
            // The iframe id is UniqueID followed by _EditorWindow, the id InitWebResource looks
            // up.
            strbuilder.Append("<iframe style=\"margin:5px 0 5px 0;\" id=\"" + UniqueID + "_EditorWindow\" width=\"" + EditingAreaWidth + "\" height=\"" + EditingAreaHeight + "\"></iframe>");

            // The two mode buttons call the client mode-switch function with Design or Html.
            strbuilder.Append("<br/><div><div style=\"width:40px;float:left;text-align:center;background-color:#cdcdcd;margin-top:-6px;\" title=\"代码模式\"><img src=\"" + GetImage(mode_design) + "\" onclick=\"mellevio_com_cn_ChangeEditMode('Design')\"/></div>");
            strbuilder.Append("<div style=\"width:40px;float:left;text-align:center;margin-top:-6px;background-color:#f3f3f3;\" title=\"代码模式\"><img src=\"" + GetImage(mode_html) + "\" onclick=\"mellevio_com_cn_ChangeEditMode('Html');\"/></div>");
            // onmousedown fires before the click that submits the form, so getEditorBody runs
            // before the post is sent.
            strbuilder.Append("<input style=\"margin-top:-6px;margin-left:15px;height:21px;\" type=\"submit\" onmousedown=\"getEditorBody();\" value=\"保存\"/></div>");

            // The script is emitted after the iframe, so the getElementById call in
            // InitWebResource finds it while the page is still parsing; InitEditorContent is then
            // set to run once the window has loaded.
            strbuilder.Append("<script language=\"javascript\" type=\"text/javascript\">");
            strbuilder.Append(InitWebResource());
            strbuilder.Append("window.onload = InitEditorContent;");
            strbuilder.Append("</script>");


            strbuilder.Append("</div>");

            writer.Write(strbuilder.ToString());
        }

        /// <summary>
        /// 初始化脚本中公用的资源
        /// </summary>
        protected string InitWebResource()
        {
            // Returns a single run of JavaScript that creates the global CalreNo_WebResources
            // object read by the linked scripts.
            StringBuilder strbuilder = new StringBuilder();
            strbuilder.Append("var CalreNo_WebResources=new Object();");
            strbuilder.Append("CalreNo_WebResources._EditorWindow=document.getElementById(\"" + UniqueID + "_EditorWindow\").contentWindow;");
            strbuilder.Append("CalreNo_WebResources._EditorDocument=CalreNo_WebResources._EditorWindow.document;");
            // Passes the raw encoded view-state value rather than Text, so the client decodes it
            // with decodeURIComponent; this is why the setter turns + into %20.
            // JavaScriptStringEncode keeps quotes and backslashes inside the value from ending the
            // literal.
            strbuilder.Append("CalreNo_WebResources.bodyStr = decodeURIComponent(\"" + HttpUtility.JavaScriptStringEncode((string)ViewState["Text"]) + "\");");
            // The enum value is written by its name, and the bool below as True or False.
            strbuilder.Append("CalreNo_WebResources.editMode=\"" + this.EditMode + "\";");
            strbuilder.Append("CalreNo_WebResources.disableFileUpload=\"" + this.disableFileUpload + "\";");
            strbuilder.Append("CalreNo_WebResources.ColorSelectPanel=\"" + GetWebResourceUri(ColorSelectPanel) + "\";");
            strbuilder.Append("CalreNo_WebResources.MenuScript=\"" + GetWebResourceUri(MenuScript) + "\";");
            strbuilder.Append("CalreNo_WebResources.Table=\"" + GetWebResourceUri(Table) + "\";");

            strbuilder.Append("CalreNo_WebResources.cut=\"" + GetImage(cut) + "\";");
            strbuilder.Append("CalreNo_WebResources.copy=\"" + GetImage(copy) + "\";");
            strbuilder.Append("CalreNo_WebResources.paste=\"" + GetImage(paste) + "\";");
            // The client property is named idelete, because delete is a JavaScript keyword.
            strbuilder.Append("CalreNo_WebResources.idelete=\"" + GetImage(delete) + "\";");
            strbuilder.Append("CalreNo_WebResources.selectAll=\"" + GetImage(selectAll) + "\";");
            strbuilder.Append("CalreNo_WebResources.InsertInputRadio=\"" + GetImage(InsertInputRadio) + "\";");
            strbuilder.Append("CalreNo_WebResources.InsertInputCheckbox=\"" + GetImage(InsertInputCheckbox) + "\";");
            strbuilder.Append("CalreNo_WebResources.InsertInputText=\"" + GetImage(InsertInputText) + "\";");
            strbuilder.Append("CalreNo_WebResources.InsertSelectDropdown=\"" + GetImage(InsertSelectDropdown) + "\";");
            strbuilder.Append("CalreNo_WebResources.InsertSelectListbox=\"" + GetImage(InsertSelectListbox) + "\";");
            strbuilder.Append("CalreNo_WebResources.inserttextarea=\"" + GetImage(inserttextarea) + "\";");
            strbuilder.Append("CalreNo_WebResources.insertbutton=\"" + GetImage(insertbutton) + "\";");

            strbuilder.Append("CalreNo_WebResources.table=\"" + GetImage(table) + "\";");
            strbuilder.Append("CalreNo_WebResources.inserttable=\"" + GetImage(inserttable) + "\";");
            strbuilder.Append("CalreNo_WebResources.edittable=\"" + GetImage(edittable) + "\";");

            strbuilder.Append("CalreNo_WebResources.inserttablerowbefore=\"" + GetImage(inserttablerowbefore) + "\";");
            strbuilder.Append("CalreNo_WebResources.inserttablerowafter=\"" + GetImage(inserttablerowafter) + "\";");
            strbuilder.Append("CalreNo_WebResources.deletetablerow=\"" + GetImage(deletetablerow) + "\";");

            strbuilder.Append("CalreNo_WebResources.inserttablecolumnbefore=\"" + GetImage(inserttablecolumnbefore) + "\";");
            strbuilder.Append("CalreNo_WebResources.inserttablecolumnafter=\"" + GetImage(inserttablecolumnafter) + "\";");
            strbuilder.Append("CalreNo_WebResources.deletetablecolumn=\"" + GetImage(deletetablecolumn) + "\";");


            return strbuilder.ToString();
        }

        /// <summary>
        /// 创建子控件
        /// </summary>
        protected override void CreateChildControls()
        {
            // Page.Header is null unless the page's head has runat=server, so the control needs a
            // server-side head. The links are added in this order and the browser loads them in
            // this order.
            Page.Header.Controls.Add(new LiteralControl(GetScript(InitEditorScript)));

            Page.Header.Controls.Add(new LiteralControl(GetScript(CalreNoScript)));

            Page.Header.Controls.Add(new LiteralControl(GetScript(FormatScript)));

            Page.Header.Controls.Add(new LiteralControl(GetScript(History)));

            Page.Header.Controls.Add(new LiteralControl(GetScript(onkeydown)));

            Page.Header.Controls.Add(new LiteralControl(GetScript(MenuScript)));

            Page.Header.Controls.Add(new LiteralControl(GetScript(TableScript)));

            Page.Header.Controls.Add(new LiteralControl(GetScript(ColorSelectPanel)));

            Page.Header.Controls.Add(new LiteralControl(GetStyle(toolbarStyle)));

            base.CreateChildControls();
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // The order matters: urlPath has to be set before Render builds the dialog URLs, and
            // the directories exist before any upload is tried.
            base.OnLoad(e);
            // Keeps the path up to its last slash: /app/news/edit.aspx has its last slash at index
            // 9, giving /app/news.
            urlPath = Page.Request.Url.AbsolutePath.Substring(0, Page.Request.Url.AbsolutePath.LastIndexOf("/"));
            InitImageFileSavePath();//每次CLICK都初始化保存照片的目录
            InitFileSavePath();//每次CLICK都初始化保存文件的目录
            // The key joins the save path and type list exactly as the toolbar sends them, so with
            // defaults it is CalreNo~/upimage|.gif|.bmp|.jpg|.png. It is set on every load, so it
            // exists once any page with this control has loaded since the application started.
            Page.Application["CalreNo" + ImageFileSavePath + "|" + ImageFileType] = true;//登记上传目录与类型, 上传程序据此核对
            Page.Application["CalreNo" + FileSavePath + "|" + FileType] = true;
            // Runs after registration; the file is written only when it does not yet exist.
            CreateUpImageProgram();//创建文件上传程序
        }

        protected override object SaveViewState()
        {
            // Adds nothing of its own; Text already lives in ViewState.
            return base.SaveViewState();
        }
        #endregion    
    
        #region IPostBackDataHandler 成员

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // The posted field is URL-decoded here and re-encoded by the Text setter, so view
            // state again holds the form with %20 for spaces. A missing field decodes to null,
            // which the setter stores as null and Text then reads as empty.
            this.Text=HttpUtility.UrlDecode(postCollection["mellevio_com_cn_CalreNo_content"]);
            // Always reporting a change makes the page call RaisePostDataChangedEvent, so Submit
            // fires even when the text is unchanged.
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
            // Handlers receive Text, which is read back from view state and so is already decoded.
            OnSubmit(new SubmitEventArgs(Text));
        }

        #endregion

    }

}

/*
 * Declares two enumerations, one for an editor's visual style and one for its editing mode, with
 * members numbered from 1.
 */
using System.Windows;
using System.Web;
using System.Web.Compilation;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Design;
using System.Net.Cache;
using System.Net.Security;
using System.Web.Services;

namespace mellevio.com.cn
{
	/// <summary>
	/// No member is 0, so a default or unassigned value of either enum is an unnamed value.
	/// </summary>
	public enum EditorStyles
	{
        
        officeXP = 1,
        office2003 = 2,
	}
	public enum EditMode { Design = 1, Html = 2 };
}

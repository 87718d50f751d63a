/*
 * Hosts the plugin's settings screen, where a checkbox chooses whether capital letters in URLs
 * become lowercase and a drop-down picks a default custom field, both saved as module settings. A
 * separate button deletes every stored URL rule. The drop-down is refilled from the database each
 * time the settings are loaded. On postbacks the page decides from the posting control whether to
 * reload: a reload before the update click handler would overwrite the user's choices with the
 * stored ones.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


using DotNetNuke.Common.Utilities;
using DotNetNuke.UI.Modules;

using ZalneLix.PropertyAgent.SEOUP.Plugin.Data;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin
{
	using DotNetNuke;
	using DotNetNuke.Entities.Modules;
	using ZalneLix.PropertyAgent.SEOUP.Plugin.Utils;
	using DotNetNuke.Services.Localization;

	public class PropertyAgentPluginEdit : PortalModuleBase
	{
		protected System.Web.UI.WebControls.CheckBox _chbCapitalsURLToSmallLetters;
		protected System.Web.UI.WebControls.LinkButton _lnkUpdate;
        protected System.Web.UI.WebControls.Button _btnDeleteRules;
        protected System.Web.UI.WebControls.DropDownList _ddlDefaultCustomField;

		#region Web Form Designer generated code

        override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.page_Load);
            _lnkUpdate.Click += new EventHandler(lnkUpdate_Click);
            _btnDeleteRules.Click += new EventHandler(btnDeleteRules_Click);
        }


		#endregion

        /// <summary>
        /// Goes straight to the data provider rather than the rules controller and removes all rule
        /// rows at once, without confirmation or any reload of the screen.
        /// </summary>
        private void btnDeleteRules_Click(object sender, EventArgs e)
        {
            DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRulesDeleteAll();
        }

		/// <summary>
		/// Stores the checkbox as "True" or "False" and the drop-down value as a string, which is
		/// "-1" when the placeholder is chosen. It then reloads, so the screen shows what was
		/// saved.
		/// </summary>
		private void lnkUpdate_Click (object sender, EventArgs e)
		{			
			ModuleController objModules = new ModuleController();
            objModules.UpdateModuleSetting(this.ModuleId, Consts._c_ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER, _chbCapitalsURLToSmallLetters.Checked.ToString());
            objModules.UpdateModuleSetting(this.ModuleId, Consts._c_ZALNELIX_PropertyAgent_DefaultCustomField, _ddlDefaultCustomField.SelectedValue);
			loadSettings();
		}

		private void loadSettings()
		{
            bindCustomFields();

            // Lowercase conversion defaults to on when the module has no stored value yet.
            _chbCapitalsURLToSmallLetters.Checked = true;
            if (Settings[Consts._c_ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER] != null)
                _chbCapitalsURLToSmallLetters.Checked = Convert.ToBoolean(Settings[Consts._c_ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER].ToString());

            if (Settings[Consts._c_ZALNELIX_PropertyAgent_DefaultCustomField] != null)
            {
                // A DropDownList throws if more than one item is selected, so the existing
                // selection is cleared before the stored one is marked.
                _ddlDefaultCustomField.ClearSelection();

                ListItem item = _ddlDefaultCustomField.Items.FindByValue(Settings[Consts._c_ZALNELIX_PropertyAgent_DefaultCustomField].ToString());
                // A stored field ID that is no longer in the list leaves nothing marked, so the
                // placeholder at index 0 shows.
                if (item != null)
                    item.Selected = true;
            }
		}

		private void page_Load(object sender, System.EventArgs e)
		{
            if (IsPostBack)
            {                
                // Skips the reload when the update link posted, because loadSettings would reset
                // the controls before lnkUpdate_Click reads them. A postback whose source cannot
                // be found also leaves the controls as posted.
                if(GetPostBackControl(Page) != null && GetPostBackControl(Page).ID != "_lnkUpdate")
                    loadSettings();
            }

            if (!IsPostBack)
            {
                loadSettings();                
            }

			_lnkUpdate.Text = Localization.GetString("_lnkUpdate", this.LocalResourceFile);
            _btnDeleteRules.Text = Localization.GetString("_btnDeleteRules", this.LocalResourceFile);
		}

        private void bindCustomFields()
        {
            _ddlDefaultCustomField.Items.Clear();

            IDataReader dr = DataProvider.Instance().ZalneLix_PropertyAgent_GetCustomFieldsList();
            DataTable dt = DotNetNuke.Common.Globals.ConvertDataReaderToDataTable(dr);

            _ddlDefaultCustomField.DataTextField = "Name";
            _ddlDefaultCustomField.DataValueField = "CustomFieldID";
            _ddlDefaultCustomField.DataSource = dt;
            _ddlDefaultCustomField.DataBind();

            // Inserted after DataBind, because binding replaces the items and would drop an entry
            // added earlier.
            _ddlDefaultCustomField.Items.Insert(0, new ListItem("<Not selected>", "-1"));
        }

        /// <summary>
        /// Finds the control that caused the postback. Link buttons and auto-postback controls name
        /// themselves in __EVENTTARGET. Buttons and image buttons appear only as form fields, so
        /// the form keys are scanned for the first Button or ImageButton. Returns null if neither
        /// search finds one.
        /// </summary>
        private Control GetPostBackControl(Page page)
        {
            Control control = null;

            string ctrlname = page.Request.Params.Get("__EVENTTARGET");
            if (!string.IsNullOrEmpty(ctrlname))
            {
                control = page.FindControl(ctrlname);
            }
            else
            {
                foreach (string ctl in page.Request.Form)
                {
                    Control c;
                    // An image button posts its click coordinates as "name.x" and "name.y", so the
                    // two-character suffix is stripped before the lookup.
                    if (ctl.EndsWith(".x") || ctl.EndsWith(".y"))
                    {
                        string c1 = ctl.Substring(0, ctl.Length - 2);
                        c = page.FindControl(c1);
                    }
                    else
                    {
                        c = page.FindControl(ctl);
                    }

                    if (c is System.Web.UI.WebControls.Button || c is System.Web.UI.WebControls.ImageButton)
                    {
                        control = c;
                        break;
                    }
                }
            }
            return control;
        }
	}
}

/*
 * Builds the additional-features panel. It reads an HTML template resource, fills in the title,
 * the description and four feature slots with localized text, icon images and clickable image-map
 * buttons, and injects the result into the dashboard page with tooltips. init must run before
 * show, because show reaches every helper through the stored dashboard. Slot 4 is fully filled
 * only when IsDriveSED returns true.
 */
using System;

namespace ObtaRa
{
	public class CAdditionalFeatures
	{
      private const string m_resource_html = "additional_features.html";
		/// <summary>
		/// Button template. &lt;MAP_NUMBER/&gt; appears twice, and Replace substitutes every
		/// occurrence, so usemap and the map name always match; "3" yields usemap
		/// '#AdditionalFeaturesButton3' and map name 'AdditionalFeaturesButton3'.
		/// </summary>
		private const string m_map_html = "<img src='transparent.png' width='150' height='60' usemap='#AdditionalFeaturesButton<MAP_NUMBER/>' border='0'><map name='AdditionalFeaturesButton<MAP_NUMBER/>'><area shape='rect' coords='0,0,165,80' <ON_CLICK/>></map>";
		/// <summary>
		/// Per-feature template: a text block, an icon block, and a button div whose id is later
		/// used as the tooltip target.
		/// </summary>
		private const string m_feature_html = "<div class='<CLASS_TEXT/>'><TEXT/></div><div class='<CLASS_ICON/>'><ICON/></div><div id='<ID_BUTTON/>' class='<CLASS_BUTTON/>'><MAP/></div>";

		/// <summary>
		/// Stays null until init is called, so calling show before init fails on the first
		/// dereference.
		/// </summary>
		private Dashboard m_dashboard;

		public void init (Dashboard mainForm)
		{
			m_dashboard = mainForm;
		}

		public void show ()
		{
         string button;
         string html = m_dashboard.getCodeHelperInstance().ReadResource(m_resource_html);
			string feature;
         // Read once and reused for both the slot 4 markup and the slot 4 tooltip, so the two
         // always agree.
         bool sedDrive = m_dashboard.getSanMiddleInstance().IsDriveSED();

         html = html.Replace("<TITLE/>", m_dashboard.getText("text_additional_features"));
			html = html.Replace("<ADD_DESC/>", m_dashboard.getText("text_additional_features_desc"));

			// Feature 1
			feature = m_feature_html;
			feature = feature.Replace ("<CLASS_TEXT/>", "additionalFeaturesText1");
			feature = feature.Replace ("<TEXT/>", m_dashboard.getText("features_data_migration"));
			feature = feature.Replace ("<CLASS_ICON/>", "additionalFeaturesIcon1");
			feature = feature.Replace ("<ICON/>", "<img width='140' height='40' src='coming_soon.png'>");
			feature = feature.Replace ("<ID_BUTTON/>", "AdditionalFeaturesButton1");
			feature = feature.Replace ("<CLASS_BUTTON/>", "additionalFeaturesButton1");
			button = m_map_html;
			button = button.Replace ("<MAP_NUMBER/>", "1");
			// Features 1 and 2 get an empty click attribute, so their areas have no handler.
			button = button.Replace ("<ON_CLICK/>", "");
			feature = feature.Replace ("<MAP/>", button);
			html = html.Replace ("<FEATURE_1/>", feature);

			// Feature 2
         feature = m_feature_html;
         feature = feature.Replace ("<CLASS_TEXT/>", "additionalFeaturesText2");
			feature = feature.Replace ("<TEXT/>", m_dashboard.getText("features_anti_virus"));
			feature = feature.Replace ("<CLASS_ICON/>", "additionalFeaturesIcon2");
			feature = feature.Replace ("<ICON/>", "<img width='140' height='40' src='coming_soon.png'>");
			feature = feature.Replace ("<ID_BUTTON/>", "AdditionalFeaturesButton2");
			feature = feature.Replace ("<CLASS_BUTTON/>", "additionalFeaturesButton2");
         button = m_map_html;
         button = button.Replace ("<MAP_NUMBER/>", "2");
			button = button.Replace ("<ON_CLICK/>", "");
         feature = feature.Replace ("<MAP/>", button);
			html = html.Replace ("<FEATURE_2/>", feature);
			
			// Feature 3
         feature = m_feature_html;
         feature = feature.Replace ("<CLASS_TEXT/>", "additionalFeaturesText3");
			feature = feature.Replace ("<TEXT/>", m_dashboard.getText("features_theft_recovery"));
			feature = feature.Replace ("<CLASS_ICON/>", "additionalFeaturesIcon3");
			feature = feature.Replace ("<ICON/>", "<img width='140' height='40' src='partner_lojack.png'>");
			feature = feature.Replace ("<ID_BUTTON/>", "AdditionalFeaturesButton3");
			feature = feature.Replace ("<CLASS_BUTTON/>", "additionalFeaturesButton3");
         button = m_map_html;
         button = button.Replace ("<MAP_NUMBER/>", "3");
			// The handler calls NavPartner3 on the page's external host object.
			button = button.Replace ("<ON_CLICK/>", "onClick='javascript:external.NavPartner3();'");
         feature = feature.Replace ("<MAP/>", button);
			html = html.Replace ("<FEATURE_3/>", feature);

			// Feature 4
			if( sedDrive )
			{
				feature = m_feature_html;
				feature = feature.Replace ("<CLASS_TEXT/>", "additionalFeaturesText4");
				feature = feature.Replace ("<TEXT/>", m_dashboard.getText("features_drive_security"));
				feature = feature.Replace ("<CLASS_ICON/>", "additionalFeaturesIcon4");
				feature = feature.Replace ("<ICON/>", "<img width='140' height='40' src='partner_wave.png'>");
				feature = feature.Replace ("<ID_BUTTON/>", "AdditionalFeaturesButton4");
				feature = feature.Replace ("<CLASS_BUTTON/>", "additionalFeaturesButton4");
				button = m_map_html;
				button = button.Replace ("<MAP_NUMBER/>", "4");
				button = button.Replace ("<ON_CLICK/>", "onClick='javascript:external.NavPartner4();'");
				feature = feature.Replace ("<MAP/>", button);
				// Slot 4 is handled like the others, with the NavPartner4 handler.
				html = html.Replace ("<FEATURE_4/>", feature);
			}
			else
			{
				// Only the button class is substituted here. The other tokens, including
				// <ID_BUTTON/>, stay in the inserted markup as literal text, and no button image
				// map is added.
				feature = m_feature_html;
				feature = feature.Replace ("<CLASS_BUTTON/>", "additionalFeaturesButtonDummy4");
				html = html.Replace ("<FEATURE_4/>", feature);
			}
			
			// Replace HTML and show it
			m_dashboard.getJavascriptInstance().PutInnerJS("ToolsAdditionalFeatures", html);

         // Create tooltips
         m_dashboard.getTooltipsInstance().createTooltip("AdditionalFeaturesButton3", "", m_dashboard.getText("tooltip_theft_recovery"), 100, -55);
			// Tooltips are keyed by the button div ids set above. The AdditionalFeaturesButton4 id
			// exists only when sedDrive is true, so its tooltip is created only in that case.
			if( sedDrive )
			{
				m_dashboard.getTooltipsInstance().createTooltip("AdditionalFeaturesButton4", "", m_dashboard.getText("tooltip_drive_security_before_install"), 100, -55);
			}
		}
	}
}

/*
 * Bridges C# code to script functions in the page hosted by the Dashboard's webBrowser1. Each
 * private method packs its arguments into an object array and calls Document.InvokeScript with a
 * fixed function name. Each matching method ending in JS hands that method to m_dashboard.Invoke
 * through a private delegate with the same signature. Invoke runs the delegate synchronously on
 * the thread that owns the form, so background code can drive the page and waits until the script
 * call has returned. init must run first, because every call dereferences m_dashboard.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ObtaRa
{
    /// <summary>
    /// Its only state is the form reference set by init, and every method reaches the page through
    /// that reference.
    /// </summary>
    public class CJavascript
    {
        //for the web browser
        Dashboard m_dashboard = null;
        //for the web browser
        public void init(Dashboard mainForm)
        {
            // Stores the form whose webBrowser1 receives every script call and whose Invoke
            // marshals the JS-suffixed wrappers. Until this runs, m_dashboard is null and any call
            // throws NullReferenceException.
            m_dashboard = mainForm;
        }


        /// <summary>
        /// Control.Invoke takes a Delegate, so each private method has a delegate type with the
        /// identical parameter list. The object array given to Invoke must match these parameter
        /// types and their order, or the call fails with an argument exception instead of reaching
        /// the script.
        /// </summary>
        private delegate void putInnerCallback(string strDivId, string strValue);
        private void putInner(string strDivId, string strValue)
        {
            // Calling to the prepared Javascript
            // Put inner value at div id
            Object[] objArray = new Object[2] { strDivId, strValue };
            // InvokeScript passes the array elements positionally as the arguments of the page
            // function. The script-side name is lowercase putinner, unlike this C# method.
            m_dashboard.webBrowser1.Document.InvokeScript("putinner", objArray);

        }

        private delegate void drawCapacityPieCallback(int dUsed, int dFree, int dUnallocated, int dOther);
        private void drawCapacityPie(int dUsed, int dFree, int dUnallocated, int dOther)
        {
            // Calling to the prepared Javascript
            // Draw capacity pie chart
            Object[] objArray = new Object[4] { dUsed, dFree, dUnallocated, dOther };
            // The four counts reach the script in the order used, free, unallocated, other. No
            // scaling or range check happens on this side.
            m_dashboard.webBrowser1.Document.InvokeScript("drawCapacityPie", objArray);
        }

        private delegate void setPartitionsDataCallback(List<CodeHelper.part_item> part_data);
        private void setPartitionsData(List<CodeHelper.part_item> part_data)
        {

            // Requires at least five items, indexed 0 to 4. A shorter list throws
            // ArgumentOutOfRangeException, and items beyond the fifth are ignored. The array is
            // grouped by field rather than by item, so the script receives all five free values,
            // then all five used values, then all five totals: fifteen arguments in all.
            Object[] objArray = new Object[15] { 
                //free
                part_data[0].f,part_data[1].f,part_data[2].f,part_data[3].f,part_data[4].f,
                //used
                part_data[0].u, part_data[1].u, part_data[2].u, part_data[3].u, part_data[4].u,
                //total
                part_data[0].t, part_data[1].t, part_data[2].t, part_data[3].t, part_data[4].t 
            };
            m_dashboard.webBrowser1.Document.InvokeScript("setPartitionsData", objArray);
        }

        private delegate void drawPartitionsChartCallback();
        private void drawPartitionsChart()
        {

            // Called without an argument array, so the script function receives no parameters and
            // relies on data sent earlier through setPartitionsData.
            m_dashboard.webBrowser1.Document.InvokeScript("drawPartitionsChart");
        }

        private delegate void toggleLayerCallback(string strDivId, bool visible);
        private void toggleLayer(string strDivId, bool visible)
        {
            // Calling to the prepared Javascript
            // Show or Hide a particular Div ID
            int iVisible = 0;
            // The bool is sent as a number, 1 for visible and 0 for hidden, rather than passed
            // directly. The script function that receives it is named toggleBox, not toggleLayer.
            if (visible)
            {
                iVisible = 1;
            }
            Object[] objArray = new Object[2] { strDivId, iVisible };
            m_dashboard.webBrowser1.Document.InvokeScript("toggleBox", objArray);
        }

        private delegate void setKeyValueCallback(string strKeyId, string strValue);
        private void setKeyValue(string strKeyId, string strValue)
        {
            // Calling to the prepared Javascript
            // Set global variables
            Object[] objArray = new Object[2] { strKeyId, strValue };
            // Both key and value are passed as strings, so any number the script needs must
            // already be formatted by the caller.
            m_dashboard.webBrowser1.Document.InvokeScript("setKeyValue", objArray);
        }


        private delegate void moveSelectedButtonCallback(int iValue);
        private void moveSelectedButton(int iValue)
        {
            // Calling to the prepared Javascript
            // Move selected button
            Object[] objArray = new Object[1] { iValue };
            m_dashboard.webBrowser1.Document.InvokeScript("moveSelectedButton", objArray);
        }

        private delegate void setTooltipAttributesCallback(string sId, string sTitle, string sValue);
        private void setTooltipAttributes(string sId, string sTitle, string sValue)
        {
            // Calling to the prepared Javascript
            // Set tooltip attributes
            Object[] objArray = new Object[3] { sId, sTitle, sValue };
            m_dashboard.webBrowser1.Document.InvokeScript("setTooltipAttributes", objArray);
        }

        private delegate void setTooltipPositionCallback(string sId, string sTop, string sLeft);
        private void setTooltipPosition(string sId, string sTop, string sLeft)
        {
            Object[] objArray = new Object[3] { sId, sTop, sLeft };
            // Top and left are forwarded as strings exactly as given, with no conversion on this
            // side.
            m_dashboard.webBrowser1.Document.InvokeScript("setTooltipPosition", objArray);
        }

        private delegate void setLongevityCallback(int iPercent);
        private void setLongevity(int iPercent)
        {
            Object[] objArray = new Object[1] { iPercent };
            // The percentage is passed through without clamping, so values outside 0 to 100 reach
            // the script unchanged.
            m_dashboard.webBrowser1.Document.InvokeScript("setLongevity", objArray);
        }

        private delegate void windowLocationReloadCallback();
        private void windowLocationReload()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("windowLocationReload");
        }


        /// <summary>
        /// Sends the given text to the page's eval function and returns the result converted with
        /// ToString. Unlike the JS-suffixed wrappers, this method is not marshalled through Invoke,
        /// so it touches the browser on the caller's own thread.
        /// </summary>
        public string getJSObjectValue(string JScript)
        {
            //javascript varable
            Object[] objArray = new Object[1] { JScript };
            return m_dashboard.webBrowser1.Document.InvokeScript("eval", objArray).ToString();
        }

        /// <summary>
        /// This method and hideFirmwareUpdateOptions are private and have no delegate or wrapper,
        /// so they run on whatever thread calls them from within this class.
        /// </summary>
        private void showFirmwareUpdateOptions()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("showFirmwareUpdateOptions");
        }

        private void hideFirmwareUpdateOptions()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("hideFirmwareUpdateOptions");
        }

        private delegate void showLightBoxCallback();
        private void showLightBox()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("showLightBox");
        }

        private delegate void hideLightBoxCallback();
        private void hideLightBox()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("hideLightBox");
        }

        /// <summary>
        /// show is an int passed through as is. No bool-to-number conversion is done here, unlike
        /// toggleLayer.
        /// </summary>
        private delegate void updateProgressBarCallback(string sId, int percent, int show);
        private void updateProgressBar(string sId, int percent, int show)
        {
            Object[] objArray = new Object[3] { sId, percent, show };
            m_dashboard.webBrowser1.Document.InvokeScript("updateProgressBar", objArray);
        }

        private delegate void showMessageTipCallback(string divId, string message);
        /// <summary>
        /// From here on the script callers are public or internal as well as wrapped. Calling one
        /// directly skips Invoke and runs on the caller's thread, while its JS-suffixed wrapper
        /// marshals the same call onto the form's thread.
        /// </summary>
        public void showMessageTip(string divId, string message)
        {
            Object[] objArray = new Object[2] { divId, message };
            m_dashboard.webBrowser1.Document.InvokeScript("showMessageTip", objArray);
        }

        private delegate void createTooltipCallback(string divId, string title, string message,
            int iX, int iY, string classes, string style, string sMy, string sAt);
        public void createTooltip(string divId, string title, string message,
            int iX, int iY, string classes, string style, string sMy, string sAt)
        {
            // The nine arguments go to the script in declaration order. iX and iY are the only
            // numbers; sMy and sAt are forwarded as strings.
            Object[] objArray = new Object[9] { divId, title, message, iX, iY, classes, style, sMy, sAt };
            m_dashboard.webBrowser1.Document.InvokeScript("createTooltip", objArray);
        }

        private delegate void hideMessageTipCallback(string divId);
        public void hideMessageTip(string divId)
        {
            Object[] objArray = new Object[1] { divId };
            m_dashboard.webBrowser1.Document.InvokeScript("hideMessageTip", objArray);
        }

        private delegate void changeIconCallback(string divId, string icon, int repeat);
        /// <summary>
        /// repeat arrives as an int; changeIconJS has already turned its bool into 1 or 0.
        /// </summary>
        public void changeIcon(string divId, string icon, int repeat)
        {
            Object[] objArray = new Object[3] { divId, icon, repeat };
            m_dashboard.webBrowser1.Document.InvokeScript("changeIcon", objArray);
        }

        private delegate void changeBackgroundColorCallback(string divId, string color);
        public void changeBackgroundColor(string divId, string color)
        {
            Object[] objArray = new Object[2] { divId, color };
            m_dashboard.webBrowser1.Document.InvokeScript("changeBackgroundColor", objArray);
        }

        private delegate void changeTextColorCallback(string divId, string color);
        public void changeTextColor(string divId, string color)
        {
            Object[] objArray = new Object[2] { divId, color };
            m_dashboard.webBrowser1.Document.InvokeScript("changeTextColor", objArray);
        }

        private delegate void drawChartBarCallback(int bar_number, int percent_free, int percent_used, int is_raid, int is_free_red);
        public void drawChartBar(int bar_number, int percent_free, int percent_used, int is_raid, int is_free_red)
        {
            // is_raid and is_free_red are int flags forwarded without conversion, and neither
            // percentage is range-checked here.
            Object[] objArray = new Object[5] { bar_number, percent_free, percent_used, is_raid, is_free_red };
            m_dashboard.webBrowser1.Document.InvokeScript("drawChartBar", objArray);
        }

        private delegate void hideChartBarCallback(int bar_number);
        public void hideChartBar(int bar_number)
        {
            Object[] objArray = new Object[1] { bar_number };
            m_dashboard.webBrowser1.Document.InvokeScript("hideChartBar", objArray);
        }

        private delegate void hideAllChartBarCallback();
        public void hideAllChartBar()
        {
            // Takes no bar number, so the script decides which bars count as all.
            m_dashboard.webBrowser1.Document.InvokeScript("hideAllChartBar");
        }

        private delegate void drawPerformanceCallback();
        public void drawPerformance()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("drawPerformance");
        }

        private delegate void performanceSetDataCallback(double d1, double d2, double d3, double d4, int chart_num);
        public void performanceSetData(double d1, double d2, double d3, double d4, int chart_num)
        {
            // chart_num goes last, after the four double values d1 to d4, so the script sees five
            // arguments.
            Object[] objArray = new Object[5] { d1, d2, d3, d4, chart_num };
            m_dashboard.webBrowser1.Document.InvokeScript("performanceSetData", objArray);
        }

        private delegate void performanceInitCallback();
        public void performanceInit()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("performanceInit");
        }


        private delegate void partnersLoadCarouselCallback();
        public void partnersLoadCarousel()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("partnersLoadCarousel");
        }


        private delegate void featuresLoadCarouselCallback();
        public void featuresLoadCarousel()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("featuresLoadCarousel");
        }

        private delegate void featuresScrollCarouselCallback();
        public void featuresScrollCarousel()
        {
            m_dashboard.webBrowser1.Document.InvokeScript("featuresScrollCarousel");
        }



        private delegate void changeCheckboxCallback(string divId, int iChecked);
        public void changeCheckbox(string divId, int iChecked)
        {
            Object[] objArray = new Object[2] { divId, iChecked };
            // iChecked is the number produced by changeCheckboxJS: 1 for true, 0 for false.
            m_dashboard.webBrowser1.Document.InvokeScript("changeCheckbox", objArray);
        }

        private delegate void showSmartNotificationCallback(string notification);
        public void showSmartNotification(string notification)
        {
            Object[] objArray = new Object[1] { notification };
            // The notification text is forwarded verbatim as the single script argument.
            m_dashboard.webBrowser1.Document.InvokeScript("showSmartNotification", objArray);
        }

        private delegate void setEmailAlertsDefaultCallback(string strDefault, string strDefault2);
        public void setEmailAlertsDefault(string strDefault, string strDefault2)
        {
            Object[] objArray = new Object[2] { strDefault, strDefault2 };
            m_dashboard.webBrowser1.Document.InvokeScript("setEmailAlertsDefault", objArray);
        }

        private delegate void changeButtonCallback(string divId, int value);
        public void changeButton(string divId, int value)
        {
            Object[] objArray = new Object[2] { divId, value };
            // value is forwarded unchanged as an int; its meaning is left to the script.
            m_dashboard.webBrowser1.Document.InvokeScript("changeButton", objArray);
        }

        //outside
        public void PutInnerJS(string strDivId, string strValue)
        {
            // This is the only wrapper that catches exceptions. Anything thrown by Invoke or by
            // the script call is discarded, so a failed update leaves the page as it was and
            // reports nothing. Every other JS wrapper lets exceptions reach its caller.
            try
            {
                // Invoke blocks until putInner finishes on the form's thread, so the element
                // already holds the new content when this returns.
                m_dashboard.Invoke(new putInnerCallback(this.putInner), new object[] { strDivId, strValue });
            }
            catch (Exception)
            {

            }
        }

        public void drawCapacityPieJS(int dUsed, int dFree, int dUnallocated, int dOther)
        {
            // Values are boxed into the array in the delegate's parameter order. Swapping two of
            // them would still match the int types, so the mistake would only show as a changed
            // pie.
            m_dashboard.Invoke(new drawCapacityPieCallback(this.drawCapacityPie),
                new object[] { dUsed, dFree, dUnallocated, dOther });
        }


        public void setPartitionsDataJS(List<CodeHelper.part_item> part_data)
        {
            // The calling thread waits inside Invoke until setPartitionsData has read all fifteen
            // values from the list.
            m_dashboard.Invoke(new setPartitionsDataCallback(this.setPartitionsData),
                new object[] { part_data });

        }

        public void drawPartitionsChartJS()
        {
            m_dashboard.Invoke(new drawPartitionsChartCallback(this.drawPartitionsChart));
        }

        public void toggleLayerJS(string strDivId, bool visible)
        {
            // The value stays a bool through Invoke; toggleLayer converts it to 1 or 0 on the
            // form's thread.
            m_dashboard.Invoke(new toggleLayerCallback(this.toggleLayer),
                new object[] { strDivId, visible });
        }

        public void setKeyValueJS(string strKeyId, string strValue)
        {
            m_dashboard.Invoke(new setKeyValueCallback(this.setKeyValue),
                new object[] { strKeyId, strValue });
        }

        public void moveSelectedButtonJS(int iValue)
        {
            // The boxed int must stay an int, because the delegate's parameter is int and a
            // different numeric type would not bind.
            m_dashboard.Invoke(new moveSelectedButtonCallback(this.moveSelectedButton),
                new object[] { iValue });
        }

        public void setTooltipAttributesJS(string sId, string sTitle, string sValue)
        {
            m_dashboard.Invoke(new setTooltipAttributesCallback(this.setTooltipAttributes),
                new object[] { sId, sTitle, sValue });
        }

        public void setTooltipPositionJS(string sId, string sTop, string sLeft)
        {
            m_dashboard.Invoke(new setTooltipPositionCallback(this.setTooltipPosition),
                new object[] { sId, sTop, sLeft });
        }

        public void setLongevityJS(int iPercent)
        {
            // Marshals the percentage unchanged; any range handling is left to the script.
            m_dashboard.Invoke(new setLongevityCallback(this.setLongevity),
                new object[] { iPercent });
        }

        public void windowLocationReloadJS()
        {
            // Invoke returns once the script function itself has returned.
            m_dashboard.Invoke(new windowLocationReloadCallback(this.windowLocationReload));
        }

        public void showLightBoxJS()
        {
            m_dashboard.Invoke(new showLightBoxCallback(this.showLightBox));
        }

        public void hideLightBoxJS()
        {
            m_dashboard.Invoke(new hideLightBoxCallback(this.hideLightBox));
        }

        public void updateProgressBarJS(string sId, int percent, int show)
        {
            // Three arguments, in the order id, percent, show, matching updateProgressBarCallback.
            m_dashboard.Invoke(new updateProgressBarCallback(this.updateProgressBar),
                new object[] { sId, percent, show });
        }

        public void showMessageTipJS(string divId, string message)
        {
            // Wraps the public showMessageTip so callers off the form's thread can use it.
            m_dashboard.Invoke(new showMessageTipCallback(this.showMessageTip),
                new object[] { divId, message });
        }

        public void hideMessageTipJS(string divId)
        {
            m_dashboard.Invoke(new hideMessageTipCallback(this.hideMessageTip),
                new object[] { divId });
        }

        public void createTooltipJS(string divId, string title, string message, int iX, int iY,
            string classes, string style, string sMy, string sAt)
        {
            // The nine values are rebuilt into an array in the delegate's order. Adding a
            // parameter means changing the delegate, this array and createTooltip together.
            m_dashboard.Invoke(new createTooltipCallback(this.createTooltip),
                new object[] { divId, title, message, iX, iY, classes, style, sMy, sAt });
        }

        public void changeIconJS(string divId, string icon, bool repeat)
        {
            // Converts the bool to the int the delegate expects: true sends 1 and false sends 0.
            // The literal has to be an int because the boxed argument must match the delegate's
            // int parameter.
            if (repeat)
            {
                m_dashboard.Invoke(new changeIconCallback(this.changeIcon),
                    new object[] { divId, icon, 1 });
            }
            else
            {
                m_dashboard.Invoke(new changeIconCallback(this.changeIcon),
                    new object[] { divId, icon, 0 });
            }
        }

        public void changeBackgroundColorJS(string divId, string color)
        {
            m_dashboard.Invoke(new changeBackgroundColorCallback(this.changeBackgroundColor),
                new object[] { divId, color });
        }

        public void changeTextColorJS(string divId, string color)
        {
            m_dashboard.Invoke(new changeTextColorCallback(this.changeTextColor),
                new object[] { divId, color });
        }

        public void drawChartBarJS(int bar_number, int percent_free, int percent_used, int is_raid, int is_free_red)
        {
            // Five int arguments are passed in the delegate's order, with the flags still as 0 or
            // 1 ints from the caller.
            m_dashboard.Invoke(new drawChartBarCallback(this.drawChartBar),
                new object[] { bar_number, percent_free, percent_used, is_raid, is_free_red });
        }

        public void hideChartBarJS(int bar_number)
        {
            m_dashboard.Invoke(new hideChartBarCallback(this.hideChartBar),
                new object[] { bar_number });
        }

        public void hideAllChartBarJS()
        {
            // Takes no arguments, so no object array is passed to Invoke.
            m_dashboard.Invoke(new hideAllChartBarCallback(this.hideAllChartBar));
        }

        /// <summary>
        /// This wrapper and the ones after it are internal rather than public, so only code in the
        /// same assembly can reach them; otherwise they follow the same Invoke pattern.
        /// </summary>
        internal void drawPerformanceJS()
        {
            m_dashboard.Invoke(new drawPerformanceCallback(this.drawPerformance));
        }

        internal void performanceSetDataJS(double d1, double d2, double d3, double d4, int chart_num)
        {
            // The doubles are boxed as double, which matches the delegate; passing ints here would
            // fail when Invoke binds the arguments.
            m_dashboard.Invoke(new performanceSetDataCallback(this.performanceSetData),
                new object[] { d1, d2, d3, d4, chart_num });
        }

        internal void performanceInitJS()
        {
            m_dashboard.Invoke(new performanceInitCallback(this.performanceInit));
        }

        internal void partnersLoadCarouselJS()
        {
            // Like the other parameterless wrappers, this one only switches threads before the
            // script call.
            m_dashboard.Invoke(new partnersLoadCarouselCallback(this.partnersLoadCarousel));
        }

        internal void featuresLoadCarouselJS()
        {
            m_dashboard.Invoke(new featuresLoadCarouselCallback(this.featuresLoadCarousel));
        }

        internal void featuresScrollCarouselJS()
        {
            m_dashboard.Invoke(new featuresScrollCarouselCallback(this.featuresScrollCarousel));
        }

        internal void changeCheckboxJS(string divId, bool bChecked)
        {
            // Uses the same bool-to-int conversion as changeIconJS: true becomes 1 and false
            // becomes 0 before Invoke.
            if (bChecked)
            {
                m_dashboard.Invoke(new changeCheckboxCallback(this.changeCheckbox),
                    new object[] { divId, 1 });
            }
            else
            {
                m_dashboard.Invoke(new changeCheckboxCallback(this.changeCheckbox),
                    new object[] { divId, 0 });
            }
        }

        internal void showSmartNotificationJS(string notification)
        {
            m_dashboard.Invoke(new showSmartNotificationCallback(this.showSmartNotification),
                new object[] { notification });
        }

        internal void setEmailAlertsDefaultJS(string strDefault, string strDefault2)
        {
            // Both strings pass through unchanged to setEmailAlertsDefault on the form's thread.
            m_dashboard.Invoke(new setEmailAlertsDefaultCallback(this.setEmailAlertsDefault),
                new object[] { strDefault, strDefault2 });
        }

        internal void changeButtonJS(string divId, int value)
        {
            // value is an int passed unchanged, with no bool conversion, unlike changeCheckboxJS.
            m_dashboard.Invoke(new changeButtonCallback(this.changeButton),
                new object[] { divId, value });
        }
    }
}

namespace ObtaRa
{
    /// <summary>
    /// The partner software the installer set up, kept in the registry value ActiveIsv.
    /// </summary>
    public class CPartners
    {
        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        public int getActiveIsv()
        {
            return m_dashboard.getRegHelperInstance().GetIntValueKey("ActiveIsv");
        }
    }
}

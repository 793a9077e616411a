namespace ObtaRa
{
    /// <summary>
    /// Where the firmware list is published, kept in the registry value ListaUrl.
    /// </summary>
    public class CApplicationUpdate
    {
        private Dashboard m_dashboard;

        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;
        }

        public string getListaUrl()
        {
            return m_dashboard.getRegHelperInstance().GetValueKey("ListaUrl");
        }
    }
}

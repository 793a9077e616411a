using System;
using System.Windows.Forms;

namespace ObtaRa
{
    /// <summary>
    /// The scheduled TRIM of one drive (-TRIM -MODEL m -SERIAL s): runs Defrag on the drive's
    /// volumes as the TRIM panel does, stores the result and the last run for the panel, then
    /// ends the window-less message loop that Program runs.
    /// </summary>
    public class AutomaticTrimWorker
    {
        private string m_serial;

        public AutomaticTrimWorker(string model, string serial)
        {
            m_serial = serial;
            // Runs once the message loop has started, so that ending it works.
            Application.Idle += run;
        }

        private void run(object sender, EventArgs e)
        {
            Application.Idle -= run;
            try
            {
                trim();
            }
            finally
            {
                Application.ExitThread();
            }
        }

        private void trim()
        {
            NativeMethods.DeviceList devices = new NativeMethods.DeviceList();
            if (m_serial == null || NativeMethods.GetDeviceList(ref devices) != 0)
                return;

            for (int i = 0; i < devices.count; i++)
            {
                if (devices.devices[i].idInfo.Serial_Num != m_serial)
                    continue;

                CRegHelper regHelper = new CRegHelper();
                NativeMethods.DiskInfo dInfo = new NativeMethods.DiskInfo();
                if (!regHelper.Init(null) || NativeMethods.GetDiskInfo(devices.devices[i].portId, ref dInfo) != 0)
                    return;
                CGetSystemInfo systemInfo = new CGetSystemInfo();
                systemInfo.init(regHelper);

                string driveParam = "";
                for (int v = 0; v < dInfo.VolumeCount; v++)
                {
                    driveParam += dInfo.VolumeInfos[v].driveName + " ";
                }
                driveParam += " -O -H";
                string cmd = "Defrag.exe";
                if (systemInfo.m_bIs64Bit == 1)
                {
                    cmd = Environment.ExpandEnvironmentVariables(@"%WINDIR%\Sysnative") + @"\Defrag.exe";
                }
                bool bDone = new CodeHelper().LaunchExternalProcess(cmd, driveParam, true, true);
                regHelper.SetValueKey(CTrim.REG_KEY_SCHEDULE_TRIM_RESULT + m_serial, bDone ? "success" : "failed");
                regHelper.SetValueKey(CTrim.m_auto_trim_last_run + m_serial, DateTime.Now.ToString());
                return;
            }
        }
    }
}

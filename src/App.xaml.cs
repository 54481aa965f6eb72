using System;
using System.Windows;
using System.Threading;

namespace TorbeLio
{
   
    public partial class App : Application
    {
        /// <summary>
        /// Device models the tool can drive; the numeric values are what setMcuType accepts, and
        /// MCUTYPE_MAX marks the end of the range.
        /// </summary>
        public enum MCUTYPE
        {
            IDEL = 0,
            VALTEDOR = 1,
            DRADETIA = 2,
            DRADETIA_2544 = 3,
            TALROTO_4425 = 4,
            TALROTO_6840 = 5,
            MCUTYPE_MAX = 6
        };
        private Mutex mutex;                                        //应用程序只能运行一个程序
        private static MCUTYPE  mType;                              //MCU类型判断
        private static int mVersion;                                //MCU版本号
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool b;
            // The named mutex is held for the life of the process; a second copy finds the name
            // taken, gets b false and exits.
            mutex = new Mutex(true, "ElectronicNeedTherapySystem", out b);
            if (!b)
            {
                MessageBox.Show("A Program instance is already running!");
                Environment.Exit(0);
            }

            // Channel count and model are fixed here before the main window loads, so screens
            // built from StartupUri see both.
            Model.GridChannel.CH_MAX = 8;
            mType = MCUTYPE.TALROTO_6840;
            StartupUri = new Uri("MainWindowTalroto.xaml", UriKind.RelativeOrAbsolute);
        }

        public static MCUTYPE getMcuType()
        {
            return mType;
        }

        public static void setMcuType(int mcuType)
        {
            // Values outside 0 to MCUTYPE_MAX - 1 are rejected and leave the type as it was.
            if (mcuType < 0 || mcuType >= (int)MCUTYPE.MCUTYPE_MAX)
            {
                return;
            }
            mType = (MCUTYPE)mcuType;
        }

        public static int getVersion()
        {
            return mVersion;
        }

        public static string getModel()
        {
            if (MCUTYPE.DRADETIA_2544 == mType)
            {
                return "DSP 2544";
            }
            else if (MCUTYPE.DRADETIA == mType)
            {
                return "DSP 4086";
            }
            else if (MCUTYPE.VALTEDOR == mType)
            {
                return "MSDP";
            }
            else if (MCUTYPE.TALROTO_4425 == mType)
            {
                return "DSP 4425";
            }
            else if (MCUTYPE.TALROTO_6840 == mType)
            {
                return "DSP 6840";
            }
            else
            {
                // IDEL and any other unlisted value report the same name as DRADETIA.
                return "DSP 4086";
            }
        }

    }
}

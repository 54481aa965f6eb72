/*
 * Holds device-wide state shown by the interface (volume levels, readings, mute, input source, EQ
 * setting, connection flag and ten scenes) and reports changes through INotifyPropertyChanged so
 * that bound views refresh. CurScene and SeldScene use 1-based scene numbers that map to
 * Scenes[n-1], while renameScene and sceneExistChanged take 0-based array indexes. A change to any
 * single scene is reported under the one name "Scenes", so listeners re-read the whole array. The
 * input source label is looked up in application resources and, for higher input numbers, depends
 * on the MCU type held in App. Apart from InputSrcNo, members that raise the event do so without
 * checking for subscribers, so a PropertyChanged handler has to be attached before they are
 * called.
 */
using System.ComponentModel;

namespace TorbeLio.Model
{
    public delegate void SwitchLstn();

    public class GlobalDevice : INotifyPropertyChanged
    {
        private const string SCENE_KEY = "SCENE_";
        public static byte curDelayUnit;

        public event PropertyChangedEventHandler PropertyChanged;   //界面变化通知事件

        private float volumn;                                       //音量模型
        private float lowVol;
        private float voltage;
        private float output;
        private float temperature;
        private bool isMute;

        private int curScene;                                       //场景模型
        private int seldScene;
        private Scene[] scenes;

        private string inputSrc;                                    //音源
        private int inputSrcNo;

        private int eqArgs;
        private bool isAdjust;
        private int isConnected;                                    //是否已经与设备连接

        /// <summary>
        /// Creates ten scenes numbered 1 to 10. Fields are assigned directly, so no events fire
        /// here. The exception is InputSrcNo, which goes through its setter to load the default
        /// input label.
        /// </summary>
        public GlobalDevice()
        {
            InputSrcNo = 0;
            volumn = 6;
            lowVol = 0;
            seldScene = -1;
            curScene = 1;
            scenes = new Scene[10];
            for (int i = 0; i < 10; i++)
            {
                scenes[i] = new Scene(i + 1, false);
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
            }
        }

        public void switchLanguage()
        {
            // Raising EqArgs and, after each Scene re-translates, Scenes makes bound views re-read
            // any text that depends on the current language.
            PropertyChanged(this, new PropertyChangedEventArgs("EqArgs"));

            foreach (Scene scene in scenes)
            {
                scene.switchLanguage();
            }

            PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
        }

        /// <summary>
        /// pos is a 0-based array index, unlike CurScene. Renaming a scene to the name it already
        /// has raises nothing.
        /// </summary>
        public void renameScene(int pos, string name)
        {
            if (Scenes[pos].Name != name)
            {
                Scenes[pos].Name = name;
                PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
            }
        }

        public float Volumn
        {
            get { return volumn; }
            set
            {
                volumn = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Volumn"));
            }
        }

        public float LowVol
        {
            get { return lowVol; }
            set
            {
                lowVol = value;
                PropertyChanged(this, new PropertyChangedEventArgs("LowVol"));
            }
        }

        public float Voltage
        {
            get { return voltage; }
            set
            {
                voltage = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Voltage"));
            }
        }

        public float Output
        {
            get { return output; }
            set
            {
                output = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Output"));
            }
        }

        public float Temperature
        {
            get { return temperature; }
            set
            {
                temperature = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Temperature"));
            }
        }

        public bool IsMute
        {
            get { return isMute; }
            set
            {
                isMute = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsMute"));
            }
        }

        public int CurScene
        {
            get { return curScene; }
            set
            {
                // Moving from scene 1 to scene 3 clears Scenes[0].IsCurScene, sets
                // Scenes[2].IsCurScene, and raises Scenes twice and then CurScene. Values of 0 or
                // below, or equal to the current scene, are ignored. Values above 10 index past
                // the array and throw IndexOutOfRangeException.
                if (value > 0 && curScene != value)
                {
                    //update the cur scene
                    if (curScene > 0)
                    {
                        Scenes[curScene - 1].IsCurScene = false;
                        PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
                    }
                    //update the new scene
                    curScene = value;
                    if (curScene > 0)
                    {
                        Scenes[curScene - 1].IsCurScene = true;
                        PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
                    }

                    PropertyChanged(this, new PropertyChangedEventArgs("CurScene"));
                }
            }
        }

        public int SeldScene
        {
            get { return seldScene; }
            set
            {
                // Moving the selection from 2 to 5 sets Scenes[1].IsSelected to 0 and
                // Scenes[4].IsSelected to 1. When nothing is selected, setting 0 passes this check
                // but changes nothing.
                if (seldScene != value)
                {
                    // Old selection is cleared first; setting -1 or 0 leaves seldScene at -1,
                    // no scene selected.
                    if (seldScene != -1)
                    {
                        Scenes[seldScene - 1].IsSelected = 0;
                        seldScene = -1;
                        PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
                    }

                    if (value > 0)
                    {
                        seldScene = value;
                        Scenes[seldScene - 1].IsSelected = 1;
                        PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
                    }
                }
            }
        }

        public string InputSrc
        {
            get
            {
                // The first read with no label yet fills it from the "title_non" resource. The
                // setter raises no event, so views learn of label changes only through InputSrcNo.
                if (inputSrc == null)
                {
                    InputSrc = App.Current.Resources["title_non"] as string;
                }
                return inputSrc;
            }
            set { inputSrc = value; }
        }

        public int InputSrcNo
        {
            get { return inputSrcNo; }
            set
            {
                inputSrcNo = value;
                // 0 and 1 map to fixed labels. Any other number, negative ones included, picks
                // "title_hi" for DRADETIA_2544 and TALROTO_4425 and "title_hi2" for every other
                // MCU type. For example, 2 on TALROTO_6840, the type App sets at startup, gives
                // "title_hi2".
                if (inputSrcNo == 0)
                {
                    InputSrc = App.Current.Resources["title_low"] as string;
                }
                else if (inputSrcNo == 1)
                {
                    InputSrc = App.Current.Resources["title_hi1"] as string;
                }
                else
                {
                    if (App.MCUTYPE.DRADETIA_2544 == App.getMcuType() || App.MCUTYPE.TALROTO_4425 == App.getMcuType())
                    {
                        InputSrc = App.Current.Resources["title_hi"] as string;
                    }
                    else
                    {
                        InputSrc = App.Current.Resources["title_hi2"] as string;
                    }
                }

                // The constructor runs this setter before anything can subscribe, so this check
                // keeps construction from throwing.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("InputSrc"));
                }
            }
        }

        public int EqArgs
        {
            get { return eqArgs; }
            set
            {
                eqArgs = value;
                PropertyChanged(this, new PropertyChangedEventArgs("EqArgs"));
            }
        }

        public bool IsAdjust
        {
            get { return isAdjust; }
            set
            {
                isAdjust = value;
                PropertyChanged(this, new PropertyChangedEventArgs("IsAdjust"));
            }
        }

        /// <summary>
        /// Stored without raising PropertyChanged, so bindings on it do not refresh when it
        /// changes.
        /// </summary>
        public int IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
            }
        }

        /// <summary>
        /// Takes a 0-based index. The parameter hides the 1-based curScene field inside this
        /// method, so it never refers to the current scene.
        /// </summary>
        public void sceneExistChanged(int curScene, bool has)
        {
            Scenes[curScene].HasScene = has;
            PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
        }

        public Scene[] Scenes
        {
            get { return scenes; }
            // Replacing the array is reported, but curScene and seldScene are kept as they are and
            // are not checked against the new scenes' flags.
            set
            {
                scenes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
            }
        }

        /// <summary>
        /// Lets callers that changed a Scene directly make bound views re-read the array.
        /// </summary>
        public void ScenesChanged()
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Scenes"));
        }
    }
}

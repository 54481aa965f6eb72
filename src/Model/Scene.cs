namespace TorbeLio.Model
{
    /// <summary>
    /// One of the device's ten stored scenes. Until it is renamed, its name is the "title_scene"
    /// text and its number, taken again from the resources on a change of language.
    /// </summary>
    public class Scene
    {
        private int no;
        private string name;
        private bool isRenamed;

        public Scene(int no, bool hasScene)
        {
            this.no = no;
            HasScene = hasScene;
            switchLanguage();
        }

        public void switchLanguage()
        {
            if (!isRenamed)
            {
                name = App.Current.Resources["title_scene"] + " " + no;
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                isRenamed = true;
            }
        }

        public bool IsCurScene { get; set; }

        public int IsSelected { get; set; }

        public bool HasScene { get; set; }
    }
}

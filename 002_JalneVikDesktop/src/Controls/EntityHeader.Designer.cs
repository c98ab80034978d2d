namespace JalneVik.Desktop.Controls
{
    public class EntityHeader : Avalonia.Controls.UserControl
    {
        public EntityHeader()
        {
            this.InitializeComponent();
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.10.0")]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
        }

        public static readonly global::Avalonia.StyledProperty<string> TitleProperty = global::Avalonia.AvaloniaProperty.Register<global::JalneVik.Desktop.Controls.EntityHeader, string>("Title", defaultValue: default(string));
        public string Title
        {
            get { return base.GetValue(TitleProperty); }
            set { base.SetValue(TitleProperty, value); }
        }

        public static readonly global::Avalonia.StyledProperty<string> SubtitleProperty = global::Avalonia.AvaloniaProperty.Register<global::JalneVik.Desktop.Controls.EntityHeader, string>("Subtitle", defaultValue: default(string));
        public string Subtitle
        {
            get { return base.GetValue(SubtitleProperty); }
            set { base.SetValue(SubtitleProperty, value); }
        }

        public static readonly global::Avalonia.StyledProperty<System.Windows.Input.ICommand> BackCommandProperty = global::Avalonia.AvaloniaProperty.Register<global::JalneVik.Desktop.Controls.EntityHeader, System.Windows.Input.ICommand>("BackCommand");
        public System.Windows.Input.ICommand BackCommand
        {
            get { return base.GetValue(BackCommandProperty); }
            set { base.SetValue(BackCommandProperty, value); }
        }

        public static readonly global::Avalonia.StyledProperty<object> ActionsProperty = global::Avalonia.AvaloniaProperty.Register<global::JalneVik.Desktop.Controls.EntityHeader, object>("Actions");
        public object Actions
        {
            get { return base.GetValue(ActionsProperty); }
            set { base.SetValue(ActionsProperty, value); }
        }
    }
}

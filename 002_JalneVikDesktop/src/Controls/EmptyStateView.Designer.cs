namespace JalneVik.Desktop.Controls
{
    public class EmptyStateView : Avalonia.Controls.UserControl
    {
        public EmptyStateView()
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

        public static readonly global::Avalonia.StyledProperty<string> IconKindProperty = global::Avalonia.AvaloniaProperty.Register<global::JalneVik.Desktop.Controls.EmptyStateView, string>("IconKind", "EmptyBox");
        public string IconKind
        {
            get { return base.GetValue(IconKindProperty); }
            set { base.SetValue(IconKindProperty, value); }
        }

        public static readonly global::Avalonia.StyledProperty<string> TitleProperty = global::Avalonia.AvaloniaProperty.Register<global::JalneVik.Desktop.Controls.EmptyStateView, string>("Title");
        public string Title
        {
            get { return base.GetValue(TitleProperty); }
            set { base.SetValue(TitleProperty, value); }
        }

        public static readonly global::Avalonia.StyledProperty<string> DescriptionProperty = global::Avalonia.AvaloniaProperty.Register<global::JalneVik.Desktop.Controls.EmptyStateView, string>("Description", defaultValue: default(string));
        public string Description
        {
            get { return base.GetValue(DescriptionProperty); }
            set { base.SetValue(DescriptionProperty, value); }
        }
    }
}

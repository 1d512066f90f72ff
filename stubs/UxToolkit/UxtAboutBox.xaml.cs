// Stand-in for the Pelrenor UX WPF Toolkit about box: written from this project's callers.
namespace Pelrenor.UX.WPF.Toolkit
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Shows the product, release, version, copyright, licensee and third-party notices handed to
    /// it, with links that run the technical-support and anti-piracy commands. OK or Esc closes it.
    /// </summary>
    public partial class UxtAboutBox : Window
    {
        public static readonly DependencyProperty ProductNameProperty = Register("ProductName", typeof(string));
        public static readonly DependencyProperty ReleaseNameProperty = Register("ReleaseName", typeof(string));
        public static readonly DependencyProperty VersionNumberProperty = Register("VersionNumber", typeof(string));
        public static readonly DependencyProperty CopyrightYearsProperty = Register("CopyrightYears", typeof(string));
        public static readonly DependencyProperty ThirdPartyCopyrightNoticeTextProperty = Register("ThirdPartyCopyrightNoticeText", typeof(string));
        public static readonly DependencyProperty AppIconXamlImageTemplateProperty = Register("AppIconXamlImageTemplate", typeof(ControlTemplate));
        public static readonly DependencyProperty LicensedCompanyNameProperty = Register("LicensedCompanyName", typeof(string));
        public static readonly DependencyProperty LicensedUserNameProperty = Register("LicensedUserName", typeof(string));
        public static readonly DependencyProperty TechSupportCommandProperty = Register("TechSupportCommand", typeof(ICommand));
        public static readonly DependencyProperty AntiPiracyCommandProperty = Register("AntiPiracyCommand", typeof(ICommand));

        public UxtAboutBox()
        {
            InitializeComponent();
            DataContext = this;
        }

        public string ProductName
        {
            get { return (string)GetValue(ProductNameProperty); }
            set { SetValue(ProductNameProperty, value); }
        }

        public string ReleaseName
        {
            get { return (string)GetValue(ReleaseNameProperty); }
            set { SetValue(ReleaseNameProperty, value); }
        }

        public string VersionNumber
        {
            get { return (string)GetValue(VersionNumberProperty); }
            set { SetValue(VersionNumberProperty, value); }
        }

        public string CopyrightYears
        {
            get { return (string)GetValue(CopyrightYearsProperty); }
            set { SetValue(CopyrightYearsProperty, value); }
        }

        public string ThirdPartyCopyrightNoticeText
        {
            get { return (string)GetValue(ThirdPartyCopyrightNoticeTextProperty); }
            set { SetValue(ThirdPartyCopyrightNoticeTextProperty, value); }
        }

        /// <summary>
        /// Template drawing the application icon; none shows no icon.
        /// </summary>
        public ControlTemplate AppIconXamlImageTemplate
        {
            get { return (ControlTemplate)GetValue(AppIconXamlImageTemplateProperty); }
            set { SetValue(AppIconXamlImageTemplateProperty, value); }
        }

        public string LicensedCompanyName
        {
            get { return (string)GetValue(LicensedCompanyNameProperty); }
            set { SetValue(LicensedCompanyNameProperty, value); }
        }

        public string LicensedUserName
        {
            get { return (string)GetValue(LicensedUserNameProperty); }
            set { SetValue(LicensedUserNameProperty, value); }
        }

        public ICommand TechSupportCommand
        {
            get { return (ICommand)GetValue(TechSupportCommandProperty); }
            set { SetValue(TechSupportCommandProperty, value); }
        }

        public ICommand AntiPiracyCommand
        {
            get { return (ICommand)GetValue(AntiPiracyCommandProperty); }
            set { SetValue(AntiPiracyCommandProperty, value); }
        }

        private static DependencyProperty Register(string name, System.Type type)
        {
            return DependencyProperty.Register(name, type, typeof(UxtAboutBox));
        }
    }
}

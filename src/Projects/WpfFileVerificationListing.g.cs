#pragma warning disable 1591

namespace DRABELIO.Projects {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// WpfFileVerificationListing
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class WpfFileVerificationListing : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 78 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DRABELIO.Projects.WpfFileVerificationListing This;
        
        #line default
        #line hidden
        
        
        #line 128 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Grid _scrolView;
        
        #line default
        #line hidden
        
        
        #line 141 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Label label2;
        
        #line default
        #line hidden
        
        
        #line 157 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.TextBlock _txFileName;
        
        #line default
        #line hidden
        
        
        #line 187 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.TextBox _txtBoxFileName;
        
        #line default
        #line hidden
        
        
        #line 200 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Button _btnEditName;
        
        #line default
        #line hidden
        
        
        #line 218 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Button _btnApply;
        
        #line default
        #line hidden
        
        
        #line 235 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Button _btnLoadFiles;
        
        #line default
        #line hidden
        
        
        #line 264 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.ListView _lstviewGrid;
        
        #line default
        #line hidden
        
        
        #line 364 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Button _btnErase;
        
        #line default
        #line hidden
        
        
        #line 380 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Button _btnSave;
        
        #line default
        #line hidden
        
        
        #line 404 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Button _btnCancel;
        
        #line default
        #line hidden
        
        
        #line 421 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Button _btnReport;
        
        #line default
        #line hidden
        
        
        #line 432 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal System.Windows.Controls.Expander expander1;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/DRABELIO;component/projects/wpffileverificationlisting.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.This = ((DRABELIO.Projects.WpfFileVerificationListing)(target));
            return;
            case 2:
            this._scrolView = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.label2 = ((System.Windows.Controls.Label)(target));
            return;
            case 4:
            this._txFileName = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this._txtBoxFileName = ((System.Windows.Controls.TextBox)(target));
            return;
            case 6:
            this._btnEditName = ((System.Windows.Controls.Button)(target));
            return;
            case 7:
            this._btnApply = ((System.Windows.Controls.Button)(target));
            return;
            case 8:
            this._btnLoadFiles = ((System.Windows.Controls.Button)(target));
            return;
            case 9:
            this._lstviewGrid = ((System.Windows.Controls.ListView)(target));
            return;
            case 10:
            this._btnErase = ((System.Windows.Controls.Button)(target));
            return;
            case 11:
            this._btnSave = ((System.Windows.Controls.Button)(target));
            return;
            case 12:
            this._btnCancel = ((System.Windows.Controls.Button)(target));
            return;
            case 13:
            this._btnReport = ((System.Windows.Controls.Button)(target));
            
            #line 434 "..\..\..\..\Projects\WpfFileVerificationListing.g.xaml"
            this._btnReport.Click += new System.Windows.RoutedEventHandler(this.BtnReportClick);
            
            #line default
            #line hidden
            return;
            case 14:
            this.expander1 = ((System.Windows.Controls.Expander)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591

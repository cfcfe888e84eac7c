namespace RenroVik.localhost {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BugReport9866Soap", Namespace="http://www.lordenix.com/")]
    public class BugReport9866 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ReportnetOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
            
        public BugReport9866() {
            this.Url = global::RenroVik.Properties.Settings.Default.WLServer_localhost_BugReport9866;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event ReportnetCompletedEventHandler ReportnetCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.lordenix.com/Reportnet", RequestNamespace="http://www.lordenix.com/", ResponseNamespace="http://www.lordenix.com/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Reportnet(int appId, string operatingSystem, string applicationVersion, System.DateTime occuredAtLocalDate, System.DateTime occuredAtUtcDate, string exceptionStackTrace, string environmentVersion, string devMessage, string email, string moreInfo) {
            object[] results = this.Invoke("Reportnet", new object[] {
                        appId,
                        operatingSystem,
                        applicationVersion,
                        occuredAtLocalDate,
                        occuredAtUtcDate,
                        exceptionStackTrace,
                        environmentVersion,
                        devMessage,
                        email,
                        moreInfo});
            return ((string)(results[0]));
        }
        
        public void ReportnetAsync(int appId, string operatingSystem, string applicationVersion, System.DateTime occuredAtLocalDate, System.DateTime occuredAtUtcDate, string exceptionStackTrace, string environmentVersion, string devMessage, string email, string moreInfo) {
            this.ReportnetAsync(appId, operatingSystem, applicationVersion, occuredAtLocalDate, occuredAtUtcDate, exceptionStackTrace, environmentVersion, devMessage, email, moreInfo, null);
        }
        
        public void ReportnetAsync(int appId, string operatingSystem, string applicationVersion, System.DateTime occuredAtLocalDate, System.DateTime occuredAtUtcDate, string exceptionStackTrace, string environmentVersion, string devMessage, string email, string moreInfo, object userState) {
            if ((this.ReportnetOperationCompleted == null)) {
                this.ReportnetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReportnetOperationCompleted);
            }
            this.InvokeAsync("Reportnet", new object[] {
                        appId,
                        operatingSystem,
                        applicationVersion,
                        occuredAtLocalDate,
                        occuredAtUtcDate,
                        exceptionStackTrace,
                        environmentVersion,
                        devMessage,
                        email,
                        moreInfo}, this.ReportnetOperationCompleted, userState);
        }
        
        private void OnReportnetOperationCompleted(object arg) {
            if ((this.ReportnetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReportnetCompleted(this, new ReportnetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void ReportnetCompletedEventHandler(object sender, ReportnetCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReportnetCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ReportnetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}

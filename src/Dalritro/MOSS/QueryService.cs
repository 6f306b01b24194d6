namespace Dalritro.MOSS {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// Client of the portal's search web service (/_vti_bin/search.asmx).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="QueryServiceSoap", Namespace="urn:Microsoft.Search")]
    public partial class QueryService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public QueryService() {
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:Microsoft.Search/Query", RequestNamespace="urn:Microsoft.Search", ResponseNamespace="urn:Microsoft.Search", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Query(string queryXml) {
            object[] results = this.Invoke("Query", new object[] {
                        queryXml});
            return ((string)(results[0]));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetQuerySuggestionsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal GetQuerySuggestionsCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}

namespace MTCommonAgent.ReceiveTradeTask.SqlServer.Properties
{
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("MTCommonAgent.ReceiveTradeTask.SqlServer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string SqlServerSettings
        {
            get
            {
                return ResourceManager.GetString("SqlServerSettings");
            }
        }
        
        internal static string DatabaseSettings
        {
            get
            {
                return ResourceManager.GetString("DatabaseSettings");
            }
        }
        
        internal static string ConnectionOK
        {
            get
            {
                return ResourceManager.GetString("ConnectionOK");
            }
        }
        
        internal static string TestConnection
        {
            get
            {
                return ResourceManager.GetString("TestConnection");
            }
        }
        
        internal static string ConnectionFailed
        {
            get
            {
                return ResourceManager.GetString("ConnectionFailed");
            }
        }
    }
}

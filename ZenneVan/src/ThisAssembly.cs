#pragma warning disable
namespace ZenneVan
{
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.6.143.54359")]
    static class ThisAssembly
    {
        internal const string AssemblyConfiguration = "Release";
        internal const string AssemblyFileVersion = "31.0.2.46113";
        internal const string AssemblyInformationalVersion = "31.0.2+b421409862";
        internal const string AssemblyName = "ZenneVan";
        internal const string AssemblyTitle = "ZenneVan.net8.0-windows (devuser@DEVPC)";
        internal const string AssemblyVersion = "31.0.0.0";
        internal const string GitCommitId = "b421409862f847ac77c0020fd2e896716eaa36cf";
        internal const bool IsPrerelease = false;
        internal const bool IsPublicRelease = false;
        internal const string PublicKey = "00240000048000009400000006020000002400005253413100040000010001006d11e4643cd0e81cd1aa8696c83f0f1dc11bf9d6a370a2dfc70cbbd8eca1c9349e196b1cfddd1281b8c721c99e861bae4dad33cf9d80363c04cbf8c3f2a5a5c467513ab408a82f39d36b9d55bb6b5a860ab5821391101bdfd72abf4daeef4c305111e48d3699ab32de650112d03709fdfe4698ec1901e04a37781389c30fc0b5";
        internal const string PublicKeyToken = "758309bdb461e28b";
        internal const string RootNamespace = "ZenneVan";
        internal static readonly System.DateTime GitCommitDate = new System.DateTime(639257654430000000L, System.DateTimeKind.Utc);
    }
}

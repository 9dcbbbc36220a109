<%@ Application Codebehind="Global.asax.cs" Inherits="WebBraranexPacking.MvcApplication" Language="C#" %>

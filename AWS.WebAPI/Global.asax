<%@ Application Codebehind="Global.asax.cs" Inherits="AWS.WebAPI.Global" Language="C#" %>

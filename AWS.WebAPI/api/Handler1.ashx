<%@ WebHandler Language="C#" CodeBehind="Handler1.ashx.cs" Class="AWS.WebAPI.api.Handler1" %>

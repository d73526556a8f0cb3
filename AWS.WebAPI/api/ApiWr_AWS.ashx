<%@ WebHandler Language="C#" CodeBehind="ApiWr_AWS.ashx.cs" Class="AWS.WebAPI.api.ApiWr_AWS" %>

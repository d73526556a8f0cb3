<%@ WebHandler Language="C#" CodeBehind="ApiTest.ashx.cs" Class="AWS.WebAPI.api.ApiTest" %>

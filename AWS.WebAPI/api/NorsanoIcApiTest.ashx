<%@ WebHandler Language="C#" CodeBehind="NorsanoIcApiTest.ashx.cs" Class="AWS.WebAPI.api.NorsanoIcApiTest" %>

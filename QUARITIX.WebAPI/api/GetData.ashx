<%@ WebHandler Language="C#" CodeBehind="GetData.cs" Class="QUARITIX.WebAPI.api.GetData" %>

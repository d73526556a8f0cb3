<%@ WebHandler Language="C#" CodeBehind="WriteData.ashx.cs" Class="QUARITIX.WebAPI.api.WriteData" %>

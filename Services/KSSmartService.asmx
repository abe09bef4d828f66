<%@ WebService Language="C#" Class="VALSANO.Web.SmartBudget.Services.KSSmartService" %>

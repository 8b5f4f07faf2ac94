<%@ WebService Language="C#" Class="POSSyncService" %>

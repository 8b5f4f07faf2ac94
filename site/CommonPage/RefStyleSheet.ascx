<%@ Control Language="C#" Inherits="CommonPage_RefStyleSheet" %>
<link rel="stylesheet" type="text/css" href="<%= RSServer.getUrl("~/App_Themes/" + Themes + "/common.css") %>" />

<%@ Control Language="C#" Inherits="CommonPage_RefStyleSheet" %>

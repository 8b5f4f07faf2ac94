<%@ Page Language="C#" Inherits="CSPHandler" %>

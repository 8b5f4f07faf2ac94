<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.BAPView.BaseInfoPage" %>

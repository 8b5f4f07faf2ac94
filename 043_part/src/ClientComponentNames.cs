// The menu script writer the page uses (CustomItemUiFunction) is under Ufida.T.BAP.Web.ClientComponent, which the page does not import.
global using Ufida.T.BAP.Web.ClientComponent;

// The sorter the page uses (Reverser<T>, ReverserInfo) is 084's, under Ufida.T.EAP.Package.BE, which the page does not import.
global using Ufida.T.EAP.Package.BE;

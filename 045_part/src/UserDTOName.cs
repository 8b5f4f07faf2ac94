// The user DTO under the name the page gives it: the page imports both Ufida.T.EAP.Privilege and Ufida.T.EAP.Privilege.DTO, which here
// both hold a UserDTO (the platform's two names for it); the page's is the user service's, Ufida.T.EAP.Privilege.DTO.UserDTO.
global using UserDTO = Ufida.T.EAP.Privilege.DTO.UserDTO;

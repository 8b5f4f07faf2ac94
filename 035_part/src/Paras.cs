/*
 * Holds an orinal and a new account/period pair plus a state string, as plain public fields.
 */
using Ufida.T.EAP.DataStruct.Context;

public class Paras {
    public AccountStruct orinalAccount;
    public PeriodDTO orinalPeriodDTO;
    public AccountStruct newAccount;
    public PeriodDTO newPeriodDTO;
    public string state;
    public Paras() {
    }
}

// Stand-in for the SenseLock key's US80SGV.dll (a device): no key is plugged in, so GetSenseData finds none.
int GetSenseData(void *senseData)
{
    return 0;
}

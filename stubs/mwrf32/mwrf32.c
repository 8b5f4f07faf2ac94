// Stand-in for the Mingwah RF card reader library mwrf32.dll with one Mifare 1K card on it (070 SimpleHttpServer).
// The card's 64 blocks of 16 bytes, sector trailers (key A, access bits, key B) included, are kept in the file that
// the environment variable MWRF32_CARD names (default mwrf32-card.bin in the current folder); a missing file is a blank
// card with the transport keys FFFFFFFFFFFF. Return codes as the reader's: 0 = ok, non-zero = failed.
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static unsigned char card[64][16];
static unsigned char keys[8][16][6]; /* the reader's key store: mode (0-2 key A, 4-6 key B), sector */
static int selected = 0, authed = -1;

static const char *card_file(void)
{
    const char *path = getenv("MWRF32_CARD");
    return path && *path ? path : "mwrf32-card.bin";
}

static int save_card(void)
{
    FILE *f = fopen(card_file(), "wb");
    if (!f)
        return 1;
    size_t n = fwrite(card, sizeof card, 1, f);
    return fclose(f) != 0 || n != 1;
}

int rf_init(short port, int baud)
{
    return port + 1;
}

short rf_exit(int icdev)
{
    selected = 0;
    authed = -1;
    return 0;
}

short rf_beep(int icdev, int msec)
{
    return 0;
}

short rf_card(int icdev, int mode, unsigned char *snr)
{
    FILE *f = fopen(card_file(), "rb");
    authed = -1;
    if (f) {
        size_t n = fread(card, sizeof card, 1, f);
        fclose(f);
        if (n != 1)
            return 1;
    } else {
        memset(card, 0, sizeof card);
        memcpy(card[0], "\x5a\x31\x4b\x01\x05\x08\x04\x00", 8);
        for (int s = 0; s < 16; s++)
            memcpy(card[s * 4 + 3], "\xff\xff\xff\xff\xff\xff\xff\x07\x80\x69\xff\xff\xff\xff\xff\xff", 16);
        if (save_card())
            return 1;
    }
    memcpy(snr, card[0], 4);
    selected = 1;
    return 0;
}

short rf_load_key(int icdev, int mode, int secnr, unsigned char *keybuff)
{
    if (mode < 0 || mode > 7 || secnr < 0 || secnr > 15)
        return 1;
    memcpy(keys[mode][secnr], keybuff, 6);
    return 0;
}

short rf_authentication(int icdev, int mode, int secnr)
{
    if (!selected || mode < 0 || mode > 7 || secnr < 0 || secnr > 15)
        return 1;
    const unsigned char *trailer = card[secnr * 4 + 3];
    if (memcmp(keys[mode][secnr], mode < 4 ? trailer : trailer + 10, 6) != 0) {
        authed = -1;
        return 1;
    }
    authed = secnr;
    return 0;
}

short rf_read(int icdev, int blocknr, unsigned char *databuff)
{
    if (!selected || blocknr < 0 || blocknr > 63 || blocknr / 4 != authed)
        return 1;
    memcpy(databuff, card[blocknr], 16);
    if (blocknr % 4 == 3)
        memset(databuff, 0, 6); /* key A never reads back */
    return 0;
}

short rf_write(int icdev, int blocknr, unsigned char *databuff)
{
    if (!selected || blocknr <= 0 || blocknr > 63 || blocknr / 4 != authed)
        return 1;
    memcpy(card[blocknr], databuff, 16);
    return save_card();
}

short rf_halt(int icdev)
{
    selected = 0;
    authed = -1;
    return 0;
}

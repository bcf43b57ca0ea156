/*
 * Stand-in for the native sort library trific.dll, called by CTrier.LanceTri.
 * It reads the sort description (SSP) that ControlRSF.CreerSSP writes:
 *   line 1: <definition file> <file to sort>
 *   line 2: work file (not used here)
 *   line 3: key, numbers separated by '"': a first number (not used here), then pairs of
 *           first and last column
 *   line 4: options (not used here)
 * It sorts the lines of the file to sort on the key, keeping the order of equal keys, and
 * writes them to the file of the same name and folder with the extension .res.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_SEG 16

typedef struct { char *txt; size_t len; size_t rang; } Ligne;

static int nbSeg;
static long segDeb[MAX_SEG], segFin[MAX_SEG];

static char *LireLigne(FILE *f)
{
    char *buf = NULL;
    size_t cap = 0;
    ssize_t n = getline(&buf, &cap, f);
    if (n < 0) { free(buf); return NULL; }
    while (n > 0 && (buf[n - 1] == '\n' || buf[n - 1] == '\r'))
        buf[--n] = '\0';
    return buf;
}

static int Comparer(const void *a, const void *b)
{
    const Ligne *la = a, *lb = b;
    for (int s = 0; s < nbSeg; s++)
        for (long c = segDeb[s]; c <= segFin[s]; c++)
        {
            int ca = (size_t)c < la->len ? (unsigned char)la->txt[c] : -1;
            int cb = (size_t)c < lb->len ? (unsigned char)lb->txt[c] : -1;
            if (ca != cb)
                return ca < cb ? -1 : 1;
        }
    return la->rang < lb->rang ? -1 : (la->rang > lb->rang);
}

int trific(const char *sNomFicSSP, unsigned long long *dNbLigTT, unsigned long long *dNbLigFilt)
{
    *dNbLigTT = *dNbLigFilt = 0;

    FILE *ssp = fopen(sNomFicSSP, "r");
    if (!ssp)
        return 1;
    char *entree = LireLigne(ssp);
    char *travail = LireLigne(ssp);
    char *cle = LireLigne(ssp);
    fclose(ssp);
    char *fic = entree ? strchr(entree, ' ') : NULL;
    int rc = 2;
    if (!fic || !cle)
        goto fin;
    fic++;

    /* Key: n"first"last"first"last... */
    nbSeg = 0;
    char *p = strchr(cle, '"');
    while (p && nbSeg < MAX_SEG)
    {
        char *q = strchr(p + 1, '"');
        if (!q)
            break;
        segDeb[nbSeg] = strtol(p + 1, NULL, 10);
        segFin[nbSeg++] = strtol(q + 1, NULL, 10);
        p = strchr(q + 1, '"');
    }

    FILE *in = fopen(fic, "r");
    if (!in)
        goto fin;
    Ligne *lignes = NULL;
    size_t nb = 0, cap = 0;
    char *l;
    while ((l = LireLigne(in)) != NULL)
    {
        if (nb == cap)
        {
            cap = cap ? cap * 2 : 256;
            lignes = realloc(lignes, cap * sizeof(Ligne));
        }
        lignes[nb].txt = l;
        lignes[nb].len = strlen(l);
        lignes[nb].rang = nb;
        nb++;
    }
    fclose(in);
    qsort(lignes, nb, sizeof(Ligne), Comparer);

    /* Same name and folder, extension .res */
    char *res = malloc(strlen(fic) + 5);
    strcpy(res, fic);
    char *point = strrchr(res, '.');
    if (point && !strchr(point, '/'))
        *point = '\0';
    strcat(res, ".res");
    FILE *out = fopen(res, "w");
    if (out)
    {
        for (size_t i = 0; i < nb; i++)
            fprintf(out, "%s\n", lignes[i].txt);
        fclose(out);
        *dNbLigTT = *dNbLigFilt = nb;
        rc = 0;
    }
    for (size_t i = 0; i < nb; i++)
        free(lignes[i].txt);
    free(lignes);
    free(res);
fin:
    free(entree);
    free(travail);
    free(cle);
    return rc;
}

/* Stand-in for the host's native runtime, ATL, the C runtime and the Win32 calls that the managed
 * module makes: only the functions it calls, laid out the way it reads the memory.
 * Tables: int 0 the allocated size (0 = no storage), int 1 the increment, int 2 the number of
 * elements, byte 12 the initial size until storage exists, then the data pointer; 8-byte elements.
 * Strings: a pointer to UTF-16 characters after a 16-byte header (length at +4, allocated length
 * at +8, reference count at +12). Variants: int 0 the kind (0 empty, 1 a number, 2 an owned UTF-16
 * string), the value at byte 8. Dump files: a FILE pointer at byte 0. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ELEMENT 8
#define SYMBOL_PAYLOAD 28

typedef struct { int32_t manager, length, allocated, refs; } header;

int session_flag;

static int32_t *ints(void *t) { return (int32_t *)t; }

static char *data(void *t)
{
	char *p;
	memcpy(&p, (char *)t + 12, sizeof p);
	return p;
}

static void set_data(void *t, void *p) { memcpy((char *)t + 12, &p, sizeof p); }

static header *head(uint16_t **s) { return (header *)((char *)*s - sizeof(header)); }

/* First allocation of a table. */
void abq(void *t, int size, int inc)
{
	if (size < 1)
		size = 1;
	set_data(t, malloc((size_t)size * ELEMENT));
	ints(t)[0] = size;
	ints(t)[1] = inc;
}

/* Resizes a table's storage. */
void abp(void *t, int size)
{
	set_data(t, realloc(data(t), (size_t)size * ELEMENT));
	ints(t)[0] = size;
}

/* Copies a table into new memory. */
void aaq(void *to, void *from)
{
	memcpy(to, from, 12);
	if (ints(from)[0] == 0) {
		ints(to)[3] = ints(from)[3];
		return;
	}
	set_data(to, malloc((size_t)ints(from)[0] * ELEMENT));
	memcpy(data(to), data(from), (size_t)ints(from)[2] * ELEMENT);
}

/* Drops a table's elements; the storage stays. */
void aar(void *t) { ints(t)[2] = 0; }

void aaw(void *t) { aar(t); }

/* Bag assignment: the target takes the source's elements. */
void zo(void *to, void *from)
{
	int n = ints(from)[2];
	if (ints(to)[0] < n) {
		if (ints(to)[0] == 0)
			abq(to, n, ints(to)[1]);
		else
			abp(to, n);
	}
	if (n > 0)
		memmove(data(to), data(from), (size_t)n * ELEMENT);
	ints(to)[2] = n;
}

void *adf(void *to, void *from)
{
	zo(to, from);
	return to;
}

/* Whether a table holds the symbol. */
_Bool zi(void *t, void *symbol)
{
	for (int i = 0; i < ints(t)[2]; i++)
		if (((void **)data(t))[i] == symbol)
			return 1;
	return 0;
}

int acc(void *t) { return ints(t)[2]; }

void *acd(void *t, int i) { return data(t) + (size_t)i * ELEMENT; }

/* Inserts an element at a position, allocating or doubling the storage when it is full. */
void adh(void *t, int pos, void *element)
{
	int n = ints(t)[2];
	if (ints(t)[0] == 0)
		abq(t, ints(t)[3], ints(t)[1]);
	else if (n == ints(t)[0])
		abp(t, n * 2);
	memmove(data(t) + (size_t)(pos + 1) * ELEMENT, data(t) + (size_t)pos * ELEMENT, (size_t)(n - pos) * ELEMENT);
	memcpy(data(t) + (size_t)pos * ELEMENT, element, ELEMENT);
	ints(t)[2] = n + 1;
}

/* Copies a symbol entry's payload. */
void aap(void *to, void *from) { memcpy(to, from, SYMBOL_PAYLOAD); }

/* Gives a shared string buffer its own copy of the given length, which EnsureStringCapacity keeps
 * at or above the data length. */
void aam(uint16_t **s, int n)
{
	header *old = head(s);
	header *h = malloc(sizeof(header) + ((size_t)n + 1) * 2);
	h->manager = 0;
	h->length = old->length;
	h->allocated = n;
	h->refs = 1;
	memcpy(h + 1, *s, ((size_t)old->length + 1) * 2);
	old->refs--;
	*s = (uint16_t *)(h + 1);
}

/* Reallocates a string buffer to the given length. */
void aan(uint16_t **s, int n)
{
	header *h = realloc(head(s), sizeof(header) + ((size_t)n + 1) * 2);
	h->allocated = n;
	*s = (uint16_t *)(h + 1);
}

/* String copy: shares the buffer. */
uint16_t **abx(uint16_t **to, uint16_t **from)
{
	*to = *from;
	head(to)->refs++;
	return to;
}

/* String release: the last reference frees the buffer. */
void acj(uint16_t **s)
{
	header *h = head(s);
	if (--h->refs <= 0)
		free(h);
}

uint16_t *abz(uint16_t **s) { return *s; }

void acq(void *v)
{
	if (ints(v)[0] == 2)
		free(*(void **)((char *)v + 8));
	ints(v)[0] = 0;
}

void *acp(void *to, void *from)
{
	if (to == from)
		return to;
	acq(to);
	memcpy(to, from, 16);
	if (ints(from)[0] == 2) {
		uint16_t *text = *(uint16_t **)((char *)from + 8);
		size_t n = 0;
		while (text[n])
			n++;
		uint16_t *copy = malloc((n + 1) * 2);
		memcpy(copy, text, (n + 1) * 2);
		*(uint16_t **)((char *)to + 8) = copy;
	}
	return to;
}

/* Closes a dump file. */
void act(void *f)
{
	FILE *fp;
	memcpy(&fp, f, sizeof fp);
	if (fp)
		fclose(fp);
	memset(f, 0, sizeof fp);
}

/* Switches the editing session. */
void aci(_Bool on) { session_flag = on; }

void _cexit(void) { fflush(NULL); }

#define COOKIE ((uintptr_t)0x5bd1e9955bd1e995u)

void *_encode_pointer(void *p) { return (void *)((uintptr_t)p ^ COOKIE); }

void *_decode_pointer(void *p) { return (void *)((uintptr_t)p ^ COOKIE); }

/* a * b / c through 64 bits, rounded half away from zero; -1 when c is 0. */
int MulDiv(int a, int b, int c)
{
	if (c == 0)
		return -1;
	long long p = (long long)a * b;
	long long d = c;
	int negative = (p < 0) != (d < 0);
	if (p < 0)
		p = -p;
	if (d < 0)
		d = -d;
	long long q = (p + d / 2) / d;
	return (int)(negative ? -q : q);
}

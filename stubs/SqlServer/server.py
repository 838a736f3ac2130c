#!/usr/bin/env python3
# Zamena za SQL Server (stand-in): mali TDS server koji razume onoliko protokola
# koliko koristi System.Data.SqlClient iz Mono-a (pre-login, LOGIN7, RPC pozivi
# uskladistenih procedura, SqlCommandBuilder.DeriveParameters) i svaki poziv
# izvrsava nad SQLite bazom napunjenom iz jedne sema-datoteke (src/Baza/HUBIE.sql).
#
# Pokretanje: python3 stubs/SqlServer/server.py src/Baza/HUBIE.sql [port]
# (podrazumevani port 14330, korisnik/lozinka solreno/solreno)
#
# Sema-datoteka: sve pre prve linije "-- PROCEDURA" je obican SQLite skript
# (CREATE TABLE + INSERT). Svaka procedura pocinje linijom
#   -- PROCEDURA ime @Param1 int, @Param2 nvarchar(50) = 'podrazumevano', ...
# a zatim slede njene SELECT naredbe (svaka vraca jedan skup rezultata) sa
# parametrima :Param1, :Param2 i linija
#   -- POVRAT izraz
# sa SQLite izrazom za povratni status (@RETURN_VALUE); u izrazu :redova je
# broj redova prvog skupa rezultata.

import re
import socketserver
import sqlite3
import struct
import sys
import threading
from datetime import datetime, timedelta
from decimal import Decimal

KORISNIK = 'solreno'
LOZINKA = 'solreno'
BAZA = 'HUBIE'
VELICINA_PAKETA = 4096
# SQL_Latin1_General_CP1_CI_AS
KOLACIJA = b'\x09\x04\xd0\x00\x34'

# SqlDbType vrednosti (kolona MANAGED_DATA_TYPE koju cita DeriveParameters)
SQL_DB_TIPOVI = {'bigint': 0, 'bit': 2, 'datetime': 4, 'decimal': 5, 'numeric': 5,
                 'int': 8, 'nvarchar': 12, 'varchar': 22}


#region Sema i procedure

class Procedura:
    def __init__(self, ime, parametri):
        self.ime = ime
        self.parametri = parametri   # lista (ime, tip, duzina, preciznost, skala, ima_podrazumevano, podrazumevano)
        self.naredbe = []
        self.povrat = '0'


def ucitaj_semu(putanja):
    with open(putanja, encoding='utf-8') as f:
        linije = f.read().split('\n')
    skript, procedure, tekuca, naredba = [], {}, None, ''
    for linija in linije:
        m = re.match(r'\s*--\s*PROCEDURA\s+(\S+)\s*(.*)$', linija)
        if m:
            tekuca = Procedura(m.group(1), parsiraj_parametre(m.group(2)))
            procedure[tekuca.ime.lower()] = tekuca
            continue
        if tekuca is None:
            skript.append(linija)
            continue
        m = re.match(r'\s*--\s*POVRAT\s+(.*)$', linija)
        if m:
            tekuca.povrat = m.group(1).strip()
            continue
        if linija.strip().startswith('--') or not linija.strip():
            continue
        naredba += linija + '\n'
        if sqlite3.complete_statement(naredba):
            tekuca.naredbe.append(naredba.strip().rstrip(';'))
            naredba = ''
    db = sqlite3.connect(':memory:', check_same_thread=False)
    db.executescript('\n'.join(skript))
    return db, procedure


def parsiraj_parametre(tekst):
    parametri = []
    for deo in re.findall(r"@\w+\s+\w+(?:\s*\([^)]*\))?(?:\s*=\s*(?:'[^']*'|[^,]+))?", tekst):
        m = re.match(r"@(\w+)\s+(\w+)(?:\s*\(([^)]*)\))?(?:\s*=\s*('[^']*'|[^,]+))?", deo)
        ime, tip, velicina, podr = m.group(1), m.group(2).lower(), m.group(3), m.group(4)
        duzina = preciznost = skala = None
        if velicina and tip in ('nvarchar', 'varchar'):
            duzina = int(velicina)
        elif velicina:
            d = [int(x) for x in velicina.split(',')]
            preciznost, skala = d[0], (d[1] if len(d) > 1 else 0)
        elif tip in ('decimal', 'numeric'):
            preciznost, skala = 18, 0
        vrednost = None
        if podr is not None:
            podr = podr.strip()
            if podr.startswith("'"):
                vrednost = podr[1:-1]
            elif podr.upper() != 'NULL':
                vrednost = float(podr) if '.' in podr else int(podr)
        parametri.append((ime, tip, duzina, preciznost, skala, podr is not None, vrednost))
    return parametri


class Parametri(dict):
    """Imena parametara u T-SQL-u ne razlikuju velika i mala slova."""
    def __missing__(self, kljuc):
        return dict.get(self, kljuc.lower())

#endregion


#region TDS kodiranje

def b_varchar(s):
    return struct.pack('<B', len(s)) + s.encode('utf-16-le')


def us_varchar(s):
    return struct.pack('<H', len(s)) + s.encode('utf-16-le')


def done(token, status, broj=0):
    return struct.pack('<BHHQ', token, status, 0, broj)


def greska(broj, poruka, klasa=16, procedura=''):
    telo = struct.pack('<iBB', broj, 1, klasa) + us_varchar(poruka) + b_varchar('SolreNo') + b_varchar(procedura) + struct.pack('<i', 1)
    return b'\xaa' + struct.pack('<H', len(telo)) + telo


def env_change(tip, nova, stara):
    telo = bytes([tip]) + nova + stara
    return b'\xe3' + struct.pack('<H', len(telo)) + telo


def tip_kolone(vrednosti):
    """Tip kolone rezultata po vrednostima iz SQLite-a: int, bigint, float ili nvarchar."""
    ne_null = [v for v in vrednosti if v is not None]
    if ne_null and all(isinstance(v, int) for v in ne_null):
        return 'int' if all(-2**31 <= v < 2**31 for v in ne_null) else 'bigint'
    if ne_null and all(isinstance(v, (int, float)) for v in ne_null):
        return 'float'
    return 'nvarchar'


def skup_rezultata(imena, tipovi, redovi):
    """COLMETADATA + ROW tokeni; tipovi: smallint, int, bigint, float, nvarchar."""
    out = bytearray(b'\x81' + struct.pack('<H', len(imena)))
    for ime, tip in zip(imena, tipovi):
        out += struct.pack('<IH', 0, 0x0001)   # UserType, Flags (nullable)
        if tip == 'nvarchar':
            out += b'\xe7' + struct.pack('<H', 8000) + KOLACIJA
        elif tip == 'float':
            out += b'\x6d\x08'
        else:
            out += b'\x26' + bytes([{'smallint': 2, 'int': 4, 'bigint': 8}[tip]])
        out += b_varchar(ime)
    for red in redovi:
        out += b'\xd1'
        for v, tip in zip(red, tipovi):
            if tip == 'nvarchar':
                if v is None:
                    out += b'\xff\xff'
                else:
                    p = str(v).encode('utf-16-le')
                    out += struct.pack('<H', len(p)) + p
            elif v is None:
                out += b'\x00'
            elif tip == 'float':
                out += b'\x08' + struct.pack('<d', float(v))
            else:
                n = {'smallint': 2, 'int': 4, 'bigint': 8}[tip]
                out += bytes([n]) + int(v).to_bytes(n, 'little', signed=True)
    return bytes(out)

#endregion


#region TDS dekodiranje RPC parametara

class Citac:
    def __init__(self, podaci):
        self.p, self.i = podaci, 0

    def uzmi(self, n):
        d = self.p[self.i:self.i + n]
        self.i += n
        return d

    def u8(self):
        return self.uzmi(1)[0]

    def u16(self):
        return struct.unpack('<H', self.uzmi(2))[0]

    def u32(self):
        return struct.unpack('<I', self.uzmi(4))[0]

    def kraj(self):
        return self.i >= len(self.p)


def procitaj_vrednost(c):
    tip = c.u8()
    if tip in (0x26, 0x68, 0x6d, 0x6f):           # INTN, BITN, FLTN, DATETIMN
        c.u8()
        n = c.u8()
        if n == 0:
            return None
        d = c.uzmi(n)
        if tip == 0x26:
            return int.from_bytes(d, 'little', signed=True)
        if tip == 0x68:
            return d[0]
        if tip == 0x6d:
            return struct.unpack('<d' if n == 8 else '<f', d)[0]
        if n == 8:
            dani, tikovi = struct.unpack('<iI', d)
            t = datetime(1900, 1, 1) + timedelta(days=dani, milliseconds=tikovi * 10 / 3)
        else:
            dani, minuti = struct.unpack('<HH', d)
            t = datetime(1900, 1, 1) + timedelta(days=dani, minutes=minuti)
        return t.strftime('%Y-%m-%d %H:%M:%S.%f')[:23]
    if tip in (0x6a, 0x6c):                        # DECIMALN, NUMERICN
        c.u8()
        c.u8()
        skala = c.u8()
        n = c.u8()
        if n == 0:
            return None
        d = c.uzmi(n)
        broj = Decimal(int.from_bytes(d[1:], 'little')).scaleb(-skala)
        return float(broj if d[0] == 1 else -broj)
    if tip in (0xe7, 0xa7, 0xef, 0xaf):            # NVARCHAR, VARCHAR, NCHAR, CHAR
        maks = c.u16()
        c.uzmi(5)
        if maks == 0xffff:                         # (n)varchar(max): PLP
            ukupno = struct.unpack('<Q', c.uzmi(8))[0]
            if ukupno == 0xffffffffffffffff:
                return None
            d = b''
            while True:
                n = c.u32()
                if n == 0:
                    break
                d += c.uzmi(n)
        else:
            n = c.u16()
            if n == 0xffff:
                return None
            d = c.uzmi(n)
        return d.decode('utf-16-le' if tip in (0xe7, 0xef) else 'cp1252')
    raise ValueError('Nepodrzan TDS tip parametra 0x%02x' % tip)


def procitaj_rpc(podaci):
    c = Citac(podaci)
    c.uzmi(c.u32() - 4)                            # ALL_HEADERS
    n = c.u16()
    if n == 0xffff:
        raise ValueError('RPC po broju procedure nije podrzan')
    ime = c.uzmi(2 * n).decode('utf-16-le')
    c.u16()                                        # OptionFlags
    parametri = []
    while not c.kraj():
        naziv = c.uzmi(2 * c.u8()).decode('utf-16-le')
        status = c.u8()
        vrednost = procitaj_vrednost(c)
        parametri.append((naziv.lstrip('@'), status, vrednost))
    return ime, parametri

#endregion


#region Izvrsavanje

def opis_parametara(proc):
    """Skup redova u obliku sys.sp_procedure_params_100_managed (cita ga SqlCommandBuilder.DeriveParameters)."""
    redovi = [('@RETURN_VALUE', 4, 8, None, None, None)]
    for ime, tip, duzina, preciznost, skala, _, _ in proc.parametri:
        redovi.append(('@' + ime, 1, SQL_DB_TIPOVI[tip], duzina, preciznost, skala))
    return skup_rezultata(['PARAMETER_NAME', 'PARAMETER_TYPE', 'MANAGED_DATA_TYPE',
                           'CHARACTER_MAXIMUM_LENGTH', 'NUMERIC_PRECISION', 'NUMERIC_SCALE'],
                          ['nvarchar', 'smallint', 'smallint', 'int', 'smallint', 'smallint'], redovi)


def izvrsi_rpc(server, ime, parametri):
    kratko = ime.split('.')[-1].strip('[]')
    if kratko.lower() in ('sp_procedure_params_100_managed', 'sp_procedure_params_managed'):
        trazena = server.procedure.get(str(parametri[0][2]).split('.')[-1].strip('[]').lower())
        odgovor = opis_parametara(trazena) if trazena else skup_rezultata(['PARAMETER_NAME'], ['nvarchar'], [])
        return odgovor + done(0xff, 0x11, 0) + struct.pack('<Bi', 0x79, 0) + done(0xfe, 0)
    proc = server.procedure.get(kratko.lower())
    if proc is None:
        return greska(2812, "Could not find stored procedure '%s'." % kratko) + done(0xfe, 0x02)
    poslati = {n.lower(): (s, v) for n, s, v in parametri}
    vrednosti = Parametri()
    for ime_p, _, _, _, _, ima_podr, podr in proc.parametri:
        status, v = poslati.get(ime_p.lower(), (0x02, None))
        if status & 0x02:                          # parametar nije zadat: podrazumevana vrednost
            if not ima_podr:
                return greska(201, "Procedure or function '%s' expects parameter '@%s', which was not supplied." % (proc.ime, ime_p), procedura=proc.ime) + done(0xfe, 0x02)
            v = podr
        vrednosti[ime_p] = v
        vrednosti[ime_p.lower()] = v
    odgovor = bytearray()
    redova = None
    with server.brava:
        try:
            for naredba in proc.naredbe:
                kur = server.db.execute(naredba, vrednosti)
                imena = [d[0] for d in kur.description]
                redovi = kur.fetchall()
                if redova is None:
                    redova = len(redovi)
                tipovi = [tip_kolone([r[i] for r in redovi]) for i in range(len(imena))]
                odgovor += skup_rezultata(imena, tipovi, redovi) + done(0xff, 0x11, len(redovi))
            vrednosti['redova'] = redova or 0
            povrat = server.db.execute('SELECT ' + proc.povrat, vrednosti).fetchone()[0]
        except sqlite3.Error as e:
            return greska(50000, str(e), procedura=proc.ime) + done(0xfe, 0x02)
    return bytes(odgovor) + struct.pack('<Bi', 0x79, int(povrat)) + done(0xfe, 0)


def prijava(podaci):
    """LOGIN7: vraca ime korisnika i lozinku."""
    def polje(poz):
        off, n = struct.unpack_from('<HH', podaci, poz)
        return podaci[off:off + 2 * n]
    korisnik = polje(40).decode('utf-16-le')
    lozinka = bytes((((b ^ 0xa5) & 0x0f) << 4) | ((b ^ 0xa5) >> 4) for b in polje(44)).decode('utf-16-le')
    return korisnik, lozinka


class Veza(socketserver.BaseRequestHandler):
    def primi_poruku(self):
        tip, podaci = None, b''
        while True:
            zaglavlje = self.primi(8)
            if zaglavlje is None:
                return None, None
            tip, status, duzina = struct.unpack('>BBH', zaglavlje[:4])
            podaci += self.primi(duzina - 8)
            if status & 0x01:
                return tip, podaci

    def primi(self, n):
        d = b''
        while len(d) < n:
            deo = self.request.recv(n - len(d))
            if not deo:
                return None
            d += deo
        return d

    def posalji(self, podaci):
        maks = VELICINA_PAKETA - 8
        delovi = [podaci[i:i + maks] for i in range(0, len(podaci), maks)] or [b'']
        for i, deo in enumerate(delovi):
            status = 0x01 if i == len(delovi) - 1 else 0x00
            self.request.sendall(struct.pack('>BBHHBB', 0x04, status, len(deo) + 8, 0, i + 1, 0) + deo)

    def handle(self):
        while True:
            tip, podaci = self.primi_poruku()
            if tip is None:
                return
            if tip == 0x12:                        # PRELOGIN: verzija, bez enkripcije
                opcije = [(0x00, b'\x0f\x00\x07\xd0\x00\x00'), (0x01, b'\x02')]
                zaglavlje, telo, off = b'', b'', 5 * len(opcije) + 1
                for oznaka, vrednost in opcije:
                    zaglavlje += struct.pack('>BHH', oznaka, off + len(telo), len(vrednost))
                    telo += vrednost
                self.posalji(zaglavlje + b'\xff' + telo)
            elif tip == 0x10:                      # LOGIN7
                korisnik, lozinka = prijava(podaci)
                if korisnik != KORISNIK or lozinka != LOZINKA:
                    self.posalji(greska(18456, "Login failed for user '%s'." % korisnik, 14) + done(0xfd, 0x02))
                    return
                telo = b'\x01' + bytes([0x74, 0, 0, 4]) + b_varchar('Microsoft SQL Server') + bytes([15, 0, 0x07, 0xd0])
                self.posalji(env_change(1, b_varchar(BAZA), b_varchar('master'))
                             + env_change(7, b'\x05' + KOLACIJA, b'\x00')
                             + env_change(4, b_varchar(str(VELICINA_PAKETA)), b_varchar(str(VELICINA_PAKETA)))
                             + b'\xad' + struct.pack('<H', len(telo)) + telo
                             + done(0xfd, 0))
            elif tip == 0x03:                      # RPC
                try:
                    ime, parametri = procitaj_rpc(podaci)
                except ValueError as e:
                    self.posalji(greska(8009, str(e)) + done(0xfe, 0x02))
                    continue
                self.posalji(izvrsi_rpc(self.server, ime, parametri))
            elif tip == 0x06:                      # ATTENTION
                self.posalji(done(0xfd, 0x20))
            else:
                self.posalji(greska(40000, 'Ova zamena za SQL Server razume samo pozive procedura (RPC).') + done(0xfd, 0x02))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    server = Server(('127.0.0.1', int(sys.argv[2]) if len(sys.argv) > 2 else 14330), Veza)
    server.db, server.procedure = ucitaj_semu(sys.argv[1])
    server.brava = threading.Lock()
    print('SQL Server zamena na 127.0.0.1:%d, procedure: %s' % (server.server_address[1], ', '.join(p.ime for p in server.procedure.values())), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()

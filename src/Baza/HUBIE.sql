-- Baza HUBIE: tabele, primer podataka i uskladistene procedure koje pozivaju
-- kontrole WConsult, WConsult_Edit, WMultiSelect i WStaticItems.
-- Ucitava je stubs/SqlServer/server.py (zamena za SQL Server) u SQLite bazu:
--   python3 stubs/SqlServer/server.py src/Baza/HUBIE.sql
-- Procedura: linija "-- PROCEDURA ime @Param tip [= podrazumevano], ...", zatim
-- njeni SELECT-i (svaki je jedan skup rezultata, parametri kao :Param) i linija
-- "-- POVRAT izraz" (povratni status, @RETURN_VALUE; :redova = broj redova
-- prvog skupa rezultata). 0 = podaci nadjeni.

-- Staticne stavke (fiksne liste): tabela 104, 645 = poreske stope (Parametar_Stavke2 = oznaka stope), 647 = nacini oporezivanja, ...
CREATE TABLE StatickeTabele (Id_Stat_Tab INTEGER, Jezik_Id INTEGER, Naziv_Stat_Tab TEXT);
-- Sifra_Preduzeca 0 = stavka vazi za sva preduzeca
CREATE TABLE StatickeStavke (Id_Stat_Stavke INTEGER PRIMARY KEY, Fk_Stat_Tab INTEGER, Sifra_Preduzeca INTEGER, Redosled INTEGER,
   Parametar_Stavke TEXT, Parametar_Stavke1 TEXT, Parametar_Stavke2 TEXT, Parametar_Stavke3 TEXT, Parametar_Stavke4 TEXT);
CREATE TABLE StatickeStavkeNazivi (Fk_Stat_Stavke INTEGER, Jezik_Id INTEGER, Naziv_Stavke TEXT, Opis_Stavke TEXT DEFAULT '');

-- Sifarnici koje kontrole konsultuju (@tabela)
CREATE TABLE m_Artikal (Id INTEGER PRIMARY KEY, Sifra_Preduzeca INTEGER, Sifra INTEGER, Sifra_Alfa TEXT, Naziv TEXT);
CREATE TABLE m_Partner (Id INTEGER PRIMARY KEY, Sifra_Preduzeca INTEGER, Sifra INTEGER, Sifra_Alfa TEXT, Naziv TEXT);

-- Sve sto se konsultuje, po imenu tabele; Grupa = staticna tabela (@StaticnaStavka)
CREATE VIEW Konsult AS
   SELECT 'm_artikal' AS Tabela, Id, Sifra_Preduzeca, Sifra, Sifra_Alfa, Naziv, NULL AS Jezik_Id, NULL AS Grupa FROM m_Artikal
   UNION ALL
   SELECT 'm_partner', Id, Sifra_Preduzeca, Sifra, Sifra_Alfa, Naziv, NULL, NULL FROM m_Partner
   UNION ALL
   SELECT 'staticnestavke', s.Id_Stat_Stavke, s.Sifra_Preduzeca, s.Id_Stat_Stavke, s.Parametar_Stavke, n.Naziv_Stavke, n.Jezik_Id, s.Fk_Stat_Tab
   FROM StatickeStavke s JOIN StatickeStavkeNazivi n ON n.Fk_Stat_Stavke = s.Id_Stat_Stavke;

INSERT INTO StatickeTabele VALUES (104, 1, 'Vrsta dokumenta'), (104, 2, 'Document type'),
   (645, 1, 'Poreske stope'), (645, 2, 'Tax rates'), (647, 1, 'Način oporezivanja'), (647, 2, 'Taxation method');
INSERT INTO StatickeStavke VALUES
   (10401, 104, 0, 1, '1', '', '', '', ''),
   (10402, 104, 0, 2, '2', '', '', '', ''),
   (64501, 645, 0, 1, '20', '', '20%', '', ''),
   (64502, 645, 0, 2, '10', '', '10%', '', ''),
   (64503, 645, 0, 3, '0', '', '0%', '', ''),
   (64701, 647, 0, 1, '1', '', '', '', ''),
   (64702, 647, 0, 2, '2', '', '', '', '');
INSERT INTO StatickeStavkeNazivi (Fk_Stat_Stavke, Jezik_Id, Naziv_Stavke) VALUES
   (10401, 1, 'Račun'), (10401, 2, 'Invoice'), (10402, 1, 'Otpremnica'), (10402, 2, 'Delivery note'),
   (64501, 1, 'Opšta stopa 20%'), (64501, 2, 'General rate 20%'),
   (64502, 1, 'Posebna stopa 10%'), (64502, 2, 'Special rate 10%'),
   (64503, 1, 'Oslobođeno poreza'), (64503, 2, 'Tax exempt');
INSERT INTO StatickeStavkeNazivi VALUES (64701, 1, 'Sa PDV-om', 'obračunat PDV'), (64701, 2, 'With VAT', 'VAT charged'),
   (64702, 1, 'Bez PDV-a', 'bez obračuna PDV-a'), (64702, 2, 'Without VAT', 'no VAT charged');
INSERT INTO m_Artikal VALUES (1, 1, 1001, 'ŠEĆ-1', 'Šećer kristal 1kg'), (2, 1, 1002, 'BR-500', 'Brašno T-500 1kg'), (3, 2, 1001, 'ULJE', 'Ulje suncokretovo 1l');
INSERT INTO m_Partner VALUES (1, 1, 501, 'NORRETO', 'Norreto kuća d.o.o.'), (2, 1, 502, 'VALDAVAN', 'Valdavan a.d.');

-- WStaticItems: stavke staticne tabele na jeziku (1. skup) i naziv tabele (2. skup);
-- @Parametar4 >= 0 (Parametar4_SpOnDemand) ogranicava na stavke sa tim Parametar_Stavke.
-- PROCEDURA sp_VratiStaticneStavkeJezik @Sifra_Preduzeca int, @Jezik_Id int, @Fk_Stat_Tab int, @Parametar4 int = -1
SELECT s.Id_Stat_Stavke AS Fk_Stat_Stavke, n.Naziv_Stavke, n.Opis_Stavke, s.Parametar_Stavke, s.Parametar_Stavke1, s.Parametar_Stavke2, s.Parametar_Stavke3, s.Parametar_Stavke4
FROM StatickeStavke s JOIN StatickeStavkeNazivi n ON n.Fk_Stat_Stavke = s.Id_Stat_Stavke AND n.Jezik_Id = :Jezik_Id
WHERE s.Fk_Stat_Tab = :Fk_Stat_Tab AND s.Sifra_Preduzeca IN (0, :Sifra_Preduzeca) AND (:Parametar4 < 0 OR s.Parametar_Stavke = :Parametar4)
ORDER BY s.Redosled;
SELECT Naziv_Stat_Tab FROM StatickeTabele WHERE Id_Stat_Tab = :Fk_Stat_Tab AND Jezik_Id = :Jezik_Id;
-- POVRAT CASE WHEN :redova > 0 THEN 0 ELSE 1 END

-- WConsult / WConsult_Edit (SPGetData): naziv po sifri (@sifra <> 0) ili po alfa sifri (@sifra_nvar);
-- kolone: Sifra, Naziv, Id, 4. kolona (pKolonaCetiri). @Parametar je 7. parametar (korisnik ili ParametarStaticnaStavka1).
-- PROCEDURA sp_VratiKonsultPodatak @Sifra_Preduzeca int, @tabela nvarchar(100), @jezik_id int, @sifra int, @sifra_nvar nvarchar(50), @StaticnaStavka int = 0, @Parametar nvarchar(100) = ''
SELECT Sifra, Naziv, Id, Sifra_Alfa FROM Konsult
WHERE Tabela = lower(:tabela) AND Sifra_Preduzeca IN (0, :Sifra_Preduzeca) AND (Jezik_Id IS NULL OR Jezik_Id = :jezik_id)
   AND (:StaticnaStavka = 0 OR Grupa = :StaticnaStavka)
   AND CASE WHEN :sifra <> 0 THEN Sifra = :sifra ELSE Sifra_Alfa = :sifra_nvar END;
-- POVRAT CASE WHEN :redova > 0 THEN 0 ELSE 1 END

-- WMultiSelect (pKojaSp): sve stavke tabele @tabela (pKojaSpTabela) za izbor.
-- PROCEDURA sp_VratiMultiSelectStavke @sifra_preduzeca int, @kor_id int, @Fk_PoslovnaGodina int, @jezik_id int, @tabela nvarchar(100), @Para1 nvarchar(100) = '', @Para2 nvarchar(100) = '', @Para3 nvarchar(100) = '', @Para4 nvarchar(100) = ''
SELECT Id AS id, Sifra, Sifra_Alfa, Naziv FROM Konsult
WHERE Tabela = lower(:tabela) AND Sifra_Preduzeca IN (0, :sifra_preduzeca) AND (Jezik_Id IS NULL OR Jezik_Id = :jezik_id)
ORDER BY Sifra;
-- POVRAT 0

-- Forme za izbor konsulta partnera (BwsForm BwsPartner / BwsPartnerFkSt8_F, konfiguracija u Tekstovi.tsv):
-- svi partneri preduzeca; forma vraca kolonu Sifra izabranog reda.
-- PROCEDURA sp_BwsPartner @Sifra_Preduzeca int
SELECT Sifra, Sifra_Alfa, Naziv FROM m_Partner WHERE Sifra_Preduzeca IN (0, :Sifra_Preduzeca) ORDER BY Sifra;
-- POVRAT 0

-- PROCEDURA sp_BwsPartnerFkSt8_F @Sifra_Preduzeca int
SELECT Sifra, Sifra_Alfa, Naziv FROM m_Partner WHERE Sifra_Preduzeca IN (0, :Sifra_Preduzeca) ORDER BY Sifra;
-- POVRAT 0

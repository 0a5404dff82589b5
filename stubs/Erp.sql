-- Stand-in for the host ERP database, not its real schema: only the tables and columns that Dal's SQL
-- names (and sKullaniciAdi, which spkct_SadakatKarti_MusteriKaydet keeps), with sample rows.
create table tbDepo (sDepo nvarchar(10), sAciklama nvarchar(50))
GO
create table tbKasiyer (sKasiyerRumuzu nvarchar(20), sAdi nvarchar(30), sSoyadi nvarchar(30), sSifresi nvarchar(20), sDepo nvarchar(10))
GO
create table tbMSinif3 (sSinifKodu nvarchar(20), sAciklama nvarchar(50), nSira int)
GO
create table tbMusteri (nMusteriID int identity(1,1) not null, lKodu nvarchar(20), sMagaza nvarchar(10), sAdi nvarchar(50), sSoyadi nvarchar(50),
    sGSM nvarchar(20), sEmail nvarchar(100), sEvAdresi1 nvarchar(200), sEvAdresi2 nvarchar(200), sEvSemt nvarchar(50), sKullaniciAdi nvarchar(50))
GO
create table tbMusteriKarti (nMusteriID int, nKartNo nvarchar(30))
GO
create table tbMusteriSinifi (nMusteriID int, sSinifKodu3 nvarchar(20), sSinifKodu4 nvarchar(10), sSinifKodu5 nvarchar(10), sSinifKodu6 nvarchar(10))
GO
insert into tbDepo values ('M01', 'Merkez Magaza')
insert into tbKasiyer values ('AYSE', 'Ayse', 'Demir', '1234', 'M01'), ('DEPOSUZ', 'Ali', 'Kaya', '5678', '')

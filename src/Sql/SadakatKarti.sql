create table tbkct_SadakatKarti_Kartlar (
    ID int identity(1,1) not null,
    HanutcuKodu nvarchar(20),
    KartNo nvarchar(30),
    KayitTarihi datetime
)
GO
create table tbkct_SadakatKarti_UlkeAlanKodlari (Ulke nvarchar(50), AlanKodu nvarchar(10))
GO
insert into tbkct_SadakatKarti_UlkeAlanKodlari values ('Türkiye', '90'), ('Almanya', '49'), ('Hollanda', '31'), ('Azerbaycan', '994')
GO
create table tbkct_SadakatKarti_SmsLog (
    ID int identity(1,1) not null,
    MusteriKodu nvarchar(20),
    MesajBasligi nvarchar(20),
    Mesaj nvarchar(500),
    GsmNo nvarchar(20),
    OnayKodu nvarchar(10),
    IsSmsOnayi bit,
    OperatorCevap nvarchar(100),
    KayitEdenKullanici nvarchar(50),
    KayitTarihi datetime,
    GuncelleyenKullanici nvarchar(50),
    GuncellemeTarihi datetime
)
GO
create procedure spkct_SadakatKarti_MusteriKaydet
    @MusteriKodu nvarchar(20), @MagazaKodu nvarchar(10), @MusteriAd nvarchar(50), @MusteriSoyad nvarchar(50),
    @KartNo nvarchar(30), @Gsm nvarchar(20), @Email nvarchar(100), @IsSmsGonderilebilir nvarchar(10),
    @IsEMailGonderilebilir nvarchar(10), @Adres1 nvarchar(200), @Adres2 nvarchar(200), @Semt nvarchar(50),
    @HanutcuKodu nvarchar(20), @UlkeKodu nvarchar(10), @KullaniciAdi nvarchar(50)
as
begin
    if not exists(select * from tbMusteri where lKodu=@MusteriKodu)
    begin
        insert into tbMusteri (lKodu, sMagaza, sAdi, sSoyadi, sGSM, sEmail, sEvAdresi1, sEvAdresi2, sEvSemt, sKullaniciAdi)
            values (@MusteriKodu, @MagazaKodu, @MusteriAd, @MusteriSoyad, @Gsm, @Email, @Adres1, @Adres2, @Semt, @KullaniciAdi)
        insert into tbMusteriKarti (nMusteriID, nKartNo)
            select nMusteriID, @KartNo from tbMusteri where lKodu=@MusteriKodu
        insert into tbMusteriSinifi (nMusteriID, sSinifKodu3, sSinifKodu4, sSinifKodu5, sSinifKodu6)
            select nMusteriID, @HanutcuKodu, @UlkeKodu, @IsSmsGonderilebilir, @IsEMailGonderilebilir from tbMusteri where lKodu=@MusteriKodu
    end
    else
    begin
        update tbMusteri set sMagaza=@MagazaKodu, sAdi=@MusteriAd, sSoyadi=@MusteriSoyad, sGSM=@Gsm, sEmail=@Email,
            sEvAdresi1=@Adres1, sEvAdresi2=@Adres2, sEvSemt=@Semt, sKullaniciAdi=@KullaniciAdi
            where lKodu=@MusteriKodu
        update tbMusteriKarti set nKartNo=@KartNo
            where nMusteriID=(select top 1 nMusteriID from tbMusteri where lKodu=@MusteriKodu)
        update tbMusteriSinifi set sSinifKodu3=@HanutcuKodu, sSinifKodu4=@UlkeKodu, sSinifKodu5=@IsSmsGonderilebilir, sSinifKodu6=@IsEMailGonderilebilir
            where nMusteriID=(select top 1 nMusteriID from tbMusteri where lKodu=@MusteriKodu)
    end
    select lKodu from tbMusteri where lKodu=@MusteriKodu
end
GO

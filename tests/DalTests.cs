using System.Net;
using Xunit;

namespace PerakendeSadakatKartiUygulamasi.Tests
{
    // Dal against the stand-ins in stubs/, which the README's test command starts. Dal shares one
    // connection, so the tests stay in one class and run one at a time; each uses its own codes.
    public class DalTests
    {
        readonly Dal dal = new Dal();

        cs_Kart KartGetir(string kartNo)
        {
            cs_MetodDonen donen = dal.KartGetir(kartNo);
            // On failure Deger holds the error text, which `as string` puts into the assertion
            // message; on success it is a cs_Kart, so the message is null.
            Assert.True(donen.Durum, donen.Deger as string);
            return (cs_Kart)donen.Deger;
        }

        cs_Musteri MusteriGetir(string kartNo)
        {
            cs_MetodDonen donen = dal.MusteriGetirKartNodan(kartNo);
            Assert.True(donen.Durum, donen.Deger as string);
            return (cs_Musteri)donen.Deger;
        }

        cs_Musteri MusteriKaydet(string kod, string kartNo, string ad, bool sms)
        {
            cs_Musteri musteri = new cs_Musteri
            {
                MusteriKodu = kod, MagazaKodu = "M01", MusteriAd = ad, MusteriSoyad = "Arslan", KartNo = kartNo, Gsm = "905320000000",
                Email = "a@example.com", IsSmsGonderilebilir = sms, IsEmailGonderilebilir = true, Adres1 = "Cad. 1", Adres2 = "",
                Semt = "Kadıköy", HanutcuKodu = "H01", UlkeKodu = "TR", KullaniciAdi = "AYSE"
            };
            cs_MetodDonen donen = dal.MusteriKaydetGuncelle(musteri);
            Assert.True(donen.Durum, donen.Deger as string);
            // A successful save returns the customer code in Deger.
            Assert.Equal(kod, donen.Deger);
            return musteri;
        }

        [Fact]
        public void KasiyerKontrol_Depolu_kasiyeri_sifresiyle_bulur()
        {
            cs_MetodDonen donen = dal.KasiyerKontrol("1234");
            Assert.True(donen.Durum);
            cs_Kasiyer kasiyer = (cs_Kasiyer)donen.Deger;
            Assert.Equal(new[] { "AYSE", "Ayse Demir", "M01", "Merkez Magaza" },
                new[] { kasiyer.KasiyerRumuzu, kasiyer.KasiyerAdSoyad, kasiyer.DepoKodu, kasiyer.DepoAciklama });
            // A wrong password and 5678 both still give Durum true; only the empty cs_Kasiyer,
            // with a null KasiyerRumuzu, shows that no cashier matched.
            foreach (string sifre in new[] { "yanlis", "5678" })
            {
                donen = dal.KasiyerKontrol(sifre);
                Assert.True(donen.Durum);
                Assert.Null(((cs_Kasiyer)donen.Deger).KasiyerRumuzu);
            }
        }

        [Fact]
        public void Hanutcu_kaydedilir_guncellenir_silinir()
        {
            Assert.True(dal.HanutcuKaydet("HT1", "Reyon 1").Durum);
            Assert.True(dal.KartKaydetGuncelle(new cs_Kart { HanutcuKodu = "HT1", KartNo = "100" }).Durum);
            Assert.Equal("Reyon 1", KartGetir("100").HanutcuAciklama);
            Assert.True(dal.HanutcuKaydet("HT1", "Reyon 2").Durum);
            Assert.Equal("Reyon 2", KartGetir("100").HanutcuAciklama);
            Assert.True(dal.HanutcuSil("HT1").Durum);
            // Once the hanutçu is deleted, card 100 is no longer found, and KartGetir returns an
            // empty cs_Kart.
            Assert.Null(KartGetir("100").KartNo);
        }

        [Fact]
        public void Kart_kaydedilir_baska_hanutcuya_gecer_silinir()
        {
            dal.HanutcuKaydet("HK1", "Birinci");
            dal.HanutcuKaydet("HK2", "İkinci");
            Assert.True(dal.KartKaydetGuncelle(new cs_Kart { HanutcuKodu = "HK1", KartNo = "200" }).Durum);
            cs_Kart kart = KartGetir("200");
            Assert.Equal(new[] { "HK1", "Birinci", "200" }, new[] { kart.HanutcuKodu, kart.HanutcuAciklama, kart.KartNo });
            Assert.NotEmpty(kart.KayitTarihi);
            // Saving the same KartNo under another hanutçu updates the existing row, which is why
            // the ID stays equal.
            Assert.True(dal.KartKaydetGuncelle(new cs_Kart { HanutcuKodu = "HK2", KartNo = "200" }).Durum);
            cs_Kart tasinan = KartGetir("200");
            Assert.Equal(new[] { kart.ID, "HK2", "İkinci" }, new[] { tasinan.ID, tasinan.HanutcuKodu, tasinan.HanutcuAciklama });
            Assert.True(dal.KartSil("200").Durum);
            Assert.Null(KartGetir("200").ID);
        }

        [Fact]
        public void UlkeAlanKoduGetir_bilinmeyen_ulkede_Durum_false()
        {
            cs_MetodDonen donen = dal.UlkeAlanKoduGetir("Türkiye");
            Assert.True(donen.Durum);
            Assert.Equal("90", donen.Deger);
            Assert.False(dal.UlkeAlanKoduGetir("Atlantis").Durum);
        }

        [Fact]
        public void Musteri_kaydedilir_guncellenir_kart_numarasindan_okunur()
        {
            MusteriKaydet("MK1", "300", "Zeynep", false);
            // The same customer code with a new card number updates the customer, so the old card
            // 300 finds nobody.
            MusteriKaydet("MK1", "301", "Zehra", false);
            Assert.Null(MusteriGetir("300").MusteriKodu);
            cs_Musteri okunan = MusteriGetir("301");
            Assert.Equal(new[] { "MK1", "M01", "Zehra", "Arslan", "301", "905320000000", "a@example.com", "H01", "TR", "Cad. 1", "", "Kadıköy" },
                new[] { okunan.MusteriKodu, okunan.MagazaKodu, okunan.MusteriAd, okunan.MusteriSoyad, okunan.KartNo, okunan.Gsm, okunan.Email,
                    okunan.HanutcuKodu, okunan.UlkeKodu, okunan.Adres1, okunan.Adres2, okunan.Semt });
            Assert.False(okunan.IsSmsGonderilebilir);
            Assert.True(okunan.IsEmailGonderilebilir);
        }

        [Fact]
        public void Sms_onayi_yalniz_dogru_kodla_ve_login_sonrasi_kaydedilir()
        {
            MusteriKaydet("MS1", "400", "Can", false);
            cs_SmsLog log = new cs_SmsLog
            {
                MusteriKodu = "MS1", MesajBasligi = "MAGAZA", Mesaj = "Kod 4711", GsmNo = "905320000000", OnayKodu = "4711",
                IsSmsOnayi = "False", OperatorCevap = "1000", KayitEdenKullanici = "Ayse Demir", GuncelleyenKullanici = ""
            };
            Assert.True(dal.SmsLogKaydet(log).Durum);
            // Dal.csKasiyer is static and shared by every test. With it null the confirmation
            // fails, so the login is restored before the next steps.
            Dal.csKasiyer = null;
            Assert.False(dal.SmsOnayiKaydetGuncelle("MS1", "4711").Durum);
            Dal.csKasiyer = (cs_Kasiyer)dal.KasiyerKontrol("1234").Deger;
            // A wrong code still gives Durum true but leaves IsSmsGonderilebilir false; only the
            // logged code 4711 sets it.
            Assert.True(dal.SmsOnayiKaydetGuncelle("MS1", "0000").Durum);
            Assert.False(MusteriGetir("400").IsSmsGonderilebilir);
            Assert.True(dal.SmsOnayiKaydetGuncelle("MS1", "4711").Durum);
            Assert.True(MusteriGetir("400").IsSmsGonderilebilir);
        }

        [Fact]
        public void SmsGonder_her_mesaji_numarasi_basligi_ve_metniyle_iletir()
        {
            cs_MetodDonen birinci = dal.SmsGonder(new cs_SmsMesaj { TelefonNo = "905551112233", Mesaj = "Birinci mesaj" });
            cs_MetodDonen ikinci = dal.SmsGonder(new cs_SmsMesaj { TelefonNo = "905554445566", Mesaj = "İkinci mesaj" });
            Assert.True(birinci.Durum, birinci.Deger as string);
            Assert.True(ikinci.Durum, ikinci.Deger as string);
            Assert.NotEqual(birinci.Deger, ikinci.Deger);
            // UTF8 is set so that the İ in the second message reads back unchanged.
            string liste = new WebClient { Encoding = System.Text.Encoding.UTF8 }.DownloadString("http://127.0.0.1:18080/");
            Assert.Contains($"{birinci.Deger}\tapikullanici\t905551112233\tMAGAZA\tBirinci mesaj", liste);
            Assert.Contains($"{ikinci.Deger}\tapikullanici\t905554445566\tMAGAZA\tİkinci mesaj", liste);
        }
    }
}

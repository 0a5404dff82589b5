/*
 * Walks one card holder through Dal in order: a login, a hanutçu with a card under it, a customer
 * saved on that card, an SMS with a random code, the log of that SMS, the confirmation with the
 * same code, and a read-back of the customer by card number. Later steps read the static
 * Dal.csKasiyer for store code and user names, so the login has to come first.
 */
using System;

namespace PerakendeSadakatKartiUygulamasi.Example
{
    // A caller's part of Dal, against the stand-ins in stubs/: each step prints Durum and Deger.
    class Program
    {
        static void Yaz(string adim, cs_MetodDonen donen)
        {
            Console.WriteLine($"{adim}: Durum={donen.Durum} Deger={donen.Deger}");
        }

        static void Main()
        {
            Dal dal = new Dal();
            // The tests show that SmsOnayiKaydetGuncelle gives Durum false while Dal.csKasiyer is
            // null, so it must be set before the confirmation step.
            cs_MetodDonen login = dal.KasiyerKontrol("1234");
            Dal.csKasiyer = (cs_Kasiyer)login.Deger;
            Yaz("KasiyerKontrol", login);
            Console.WriteLine($"  {Dal.csKasiyer.KasiyerAdSoyad} ({Dal.csKasiyer.DepoAciklama})");
            Yaz("HanutcuKaydet", dal.HanutcuKaydet("H01", "Reyon 1"));
            Yaz("KartKaydetGuncelle", dal.KartKaydetGuncelle(new cs_Kart { HanutcuKodu = "H01", KartNo = "6001000000001" }));
            cs_MetodDonen alanKodu = dal.UlkeAlanKoduGetir("Türkiye");
            Yaz("UlkeAlanKoduGetir", alanKodu);
            // Gsm is the dialling code from UlkeAlanKoduGetir followed by the number: if Türkiye
            // gives 90, as the tests expect, this is 905321234567.
            cs_Musteri musteri = new cs_Musteri
            {
                MusteriKodu = "M0001", MagazaKodu = Dal.csKasiyer.DepoKodu, MusteriAd = "Zeynep", MusteriSoyad = "Arslan",
                KartNo = "6001000000001", Gsm = alanKodu.Deger + "5321234567", Email = "zeynep@example.com", IsEmailGonderilebilir = true,
                Adres1 = "Atatürk Cad. 1", Adres2 = "", Semt = "Kadıköy", HanutcuKodu = "H01", UlkeKodu = "TR", KullaniciAdi = Dal.csKasiyer.KasiyerRumuzu
            };
            Yaz("MusteriKaydetGuncelle", dal.MusteriKaydetGuncelle(musteri));
            // Next excludes its upper bound, so the code always has six digits, from 100000 to
            // 999999.
            string onayKodu = new Random().Next(100000, 1000000).ToString();
            cs_SmsMesaj mesaj = new cs_SmsMesaj { TelefonNo = musteri.Gsm, Mesaj = "Sadakat kartı onay kodunuz: " + onayKodu };
            cs_MetodDonen sms = dal.SmsGonder(mesaj);
            Yaz("SmsGonder", sms);
            // The log keeps this same onayKodu, and the confirmation below passes it again; the
            // tests show that a matching code is what turns IsSmsGonderilebilir on.
            Yaz("SmsLogKaydet", dal.SmsLogKaydet(new cs_SmsLog
            {
                MusteriKodu = musteri.MusteriKodu, MesajBasligi = mesaj.MesajBaslik, Mesaj = mesaj.Mesaj, GsmNo = mesaj.TelefonNo, OnayKodu = onayKodu,
                IsSmsOnayi = "False", OperatorCevap = sms.Deger.ToString(), KayitEdenKullanici = Dal.csKasiyer.KasiyerAdSoyad, GuncelleyenKullanici = ""
            }));
            Yaz("SmsOnayiKaydetGuncelle", dal.SmsOnayiKaydetGuncelle(musteri.MusteriKodu, onayKodu));
            cs_MetodDonen okunan = dal.MusteriGetirKartNodan(musteri.KartNo);
            Yaz("MusteriGetirKartNodan", okunan);
            cs_Musteri m = (cs_Musteri)okunan.Deger;
            Console.WriteLine($"  {m.MusteriKodu} {m.MusteriAd} {m.MusteriSoyad} kart {m.KartNo} gsm {m.Gsm} hanutçu {m.HanutcuKodu} IsSmsGonderilebilir={m.IsSmsGonderilebilir} IsEmailGonderilebilir={m.IsEmailGonderilebilir}");
        }
    }
}

using System;
using System.IO;
using System.Text.Json;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Constants
{
    /// <summary>
    /// نوع النشاط يعيّن قاعدة البيانات المستقلة: سوبرماركت وبورصة ودواجن
    /// يشتغلوا مع فواتير ومخزن بدون أي رقابة أو تتبع طبخ، والمطاعم والكافيهات
    /// بالعكس طلبات/تحضير.
    ///
    /// الاختيار بيتفرض قبل فتح قاعدة البيانات، والخيار اليدوي بيتحفظ في ملف
    /// إعداد صغير في AppData (الملف ده خارج قاعدة البيانات فيفضل حتى لو حُذفت).
    /// الافتراضي (أول تشغيل) سوبرماركت.
    /// </summary>
    public static class DatabaseWorkspace
    {
        /// <summary>
        /// Cached after the first read. Later changes to the file only take effect after a restart.
        /// </summary>
        private static BusinessType? _active;

        public static string AppDataFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalneVikBusiness");

        private static string ConfigPath => Path.Combine(AppDataFolder, "db-workspace.json");

        /// <summary>النشاط النشط في هذا التشغيل — يتقفل عند أول قراءة.</summary>
        public static BusinessType Active
        {
            get
            {
                lock (_lock)
                {
                    // The lock keeps two threads from both running Resolve on the first read, so
                    // every caller sees the same value.
                    return _active ??= Resolve();
                }
            }
        }

        /// <summary>هل اتحط خيار يدوي قبل كده؟ (أول تشغيل بس بيخيّر الموظف).</summary>
        public static bool HasExplicitChoice
        {
            get
            {
                try
                {
                    // A missing file, unreadable JSON, an unknown name, or AskAgain set all count
                    // as having no choice.
                    if (!File.Exists(ConfigPath)) return false;
                    var cfg = JsonSerializer.Deserialize<Config>(File.ReadAllText(ConfigPath));
                    return cfg != null
                        && !cfg.AskAgain
                        && Enum.TryParse(cfg.BusinessType, true, out BusinessType t)
                        && Enum.IsDefined(typeof(BusinessType), t);
                }
                catch { return false; }
            }
        }

        /// <summary>مسار قاعدة البيانات النشطة (سوبر: JalneVikBusiness.db، رستورانت: restaurant.db).</summary>
        public static string DatabasePath => DatabasePathFor(Active);

        /// <summary>اسم ملف قاعدة بيانات النشاط.</summary>
        public static string DatabaseFileName(BusinessType type)
            => type == BusinessType.Restaurant ? "restaurant.db" : "JalneVikBusiness.db";

        /// <summary>مسار ملف قاعدة بيانات نشاط معيّن في المجلد المشترك.</summary>
        public static string DatabasePathFor(BusinessType type)
            => Path.Combine(AppDataFolder, DatabaseFileName(type));

        /// <summary>يحفظ اختيار الموظف ليتفرض من أول البدء اللي بعده.</summary>
        public static void SetActiveForNextStart(BusinessType type)
        {
            // The folder is created first because WriteAllText does not create missing
            // directories. Errors here are not caught.
            Directory.CreateDirectory(AppDataFolder);
            File.WriteAllText(ConfigPath, JsonSerializer.Serialize(new Config { BusinessType = type.ToString() }));
        }

        /// <summary>
        /// يمسح عزل الشاشة الحالية بحيث يسأل النظام في الفتحة الجاية عن
        /// النشاط من جديد (زر نقل البيانات بين النشاطين) ـ من غير ما حذف ملف
        /// قاعدة البيانات: الشاشة اللي عايزين نفتحها عندها DB مختلف، والشاشة
        /// الحالية تقفل قبل ما الجديدة تتفحص الاختيار.
        /// </summary>
        public static void ForgetChoice()
        {
            try
            {
                Directory.CreateDirectory(AppDataFolder);
                // Writes the current type back with AskAgain set, so the next start still opens
                // the same database if the prompt is cancelled. Resolve ignores AskAgain. Active
                // is read here, which also fixes it for the rest of this run.
                File.WriteAllText(ConfigPath, JsonSerializer.Serialize(
                    new Config { BusinessType = Active.ToString(), AskAgain = true }));
            }
            catch { }
        }

        private static BusinessType Resolve()
        {
            try
            {
                if (File.Exists(ConfigPath))
                {
                    var cfg = JsonSerializer.Deserialize<Config>(File.ReadAllText(ConfigPath));
                    if (cfg != null && Enum.TryParse(cfg.BusinessType, true, out BusinessType t)
                        && Enum.IsDefined(typeof(BusinessType), t))
                        return t;
                }
            }
            catch { }
            // The fallback used on first run or after any read or parse failure.
            return BusinessType.Supermarket;
        }

        private static readonly object _lock = new object();

        private sealed class Config
        {
            public string BusinessType { get; set; } = string.Empty;
            public bool AskAgain { get; set; }
        }
    }
}

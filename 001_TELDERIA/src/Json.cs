/*
 * Caches JSON serializers per type, maps enum members to and from strings stored in enum_строка
 * attributes, and plays vibration patterns on a background thread. The vibration callers only set
 * the stop flag, swap the pattern array and signal an event. The thread started by the static
 * constructor waits on that event and drives the phone vibrator. The pattern field and the stop
 * flag are the state shared between the callers and that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading;

class __карта_хэшей_перечислений
{
    private static readonly Dictionary<Type, DataContractJsonSerializer> _serializers =
        new Dictionary<Type, DataContractJsonSerializer>();
    /// <summary>
    /// Known types are used only when a type's serializer is first built; later calls get the
    /// cached instance whatever known types they pass.
    /// </summary>
    public static DataContractJsonSerializer получить_сериализатор(Type т, params Type[] известные_типы)
    {
        DataContractJsonSerializer сериализатор = null;
        try
        {
            // A missing key throws, and the catch below builds the serializer and stores it for
            // later calls.
            сериализатор = _serializers[т];
        }
        catch
        {
            сериализатор = (
                известные_типы == null || известные_типы.Length == 0 ?
                    new DataContractJsonSerializer(т) :
                    new DataContractJsonSerializer(т, известные_типы));
            _serializers.Add(т, сериализатор);
        }
        return сериализатор;
    }

    public static string получить_строку(Enum перечисление)
    {
        object[] attrs =
            перечисление.GetType().
                GetField(перечисление.ToString()).
                    GetCustomAttributes(typeof(enum_строка), false);
        // When no enum_строка attribute is present, the member name is returned instead.
        return (attrs != null && attrs.Length > 0) ? ((enum_строка)attrs[0]).значение : перечисление.ToString();
    }

    public static T0 вернуть_перечисление<T0>(string значение) where T0 : struct
    {
        FieldInfo[] fields = typeof(T0).GetFields();
        // Compares attribute values exactly and case-sensitively; the first matching field wins.
        FieldInfo field = fields.FirstOrDefault(x =>
        {
            object[] attrs = x.GetCustomAttributes(typeof(enum_строка), false);
            return (attrs != null && attrs.Length > 0) ? ((enum_строка)attrs[0]).значение == значение : false;
        });
        // With no attribute match, the member name is parsed ignoring case, and Enum.Parse throws
        // when nothing matches.
        return field != null ? (T0)field.GetValue(null) : (T0)Enum.Parse(typeof(T0), значение, true);
    }

    public IEnumerable<Enum> получить_флаги(Enum бит_флаги)
    {
        var flags = new List<Enum>();
        foreach (var field in бит_флаги.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            // Only members whose bits are set in the argument are added.
            var значение = (Enum)field.GetValue(бит_флаги);
            if (бит_флаги.HasFlag(значение))
                flags.Add(значение);
        }
        return flags;
    }
}

class РегистрДанныхВибрации
{
    private static readonly TimeSpan[] _очень_короткая_витбрация = new TimeSpan[]
                                                         {
                                                             TimeSpan.FromMilliseconds(100)
                                                         };

    private static readonly TimeSpan[] _длинная_витбрация = new TimeSpan[]
                                                         {
                                                             TimeSpan.FromMilliseconds(1500)
                                                         };

    /// <summary>
    /// Several Set calls before the thread wakes collapse into one wake-up, which plays whichever
    /// pattern was stored last.
    /// </summary>
    private static AutoResetEvent _события = new AutoResetEvent(false);

    private static TimeSpan[] _текущий_режим;

    private static bool _прервать_вибрацию = true;

    static РегистрДанныхВибрации()
    {
        new System.Threading.Thread(обработчик_вибрации).Start();
    }

    private static void обработчик_вибрации()
    {
        while (true)
        {
            _события.WaitOne();
            // The flag is cleared only after waking, so the stop request a caller sets just before
            // Set does not cancel the new pattern.
            _прервать_вибрацию = false;
            TimeSpan[] режим = _текущий_режим;
            TimeSpan длительность = TimeSpan.MaxValue;
            int i = 0;
            // Entries alternate between on and off times. The sleep covers an entry and the pause
            // after it, and only then is the vibrator stopped. Example: {100ms} starts 100ms,
            // sleeps 100ms, stops, then i=1 ends the loop.
            while (!_прервать_вибрацию)
            {
                if (i >= режим.Length)
                {
                    _прервать_вибрацию = true;
                    continue;
                }
                TimeSpan t = режим[i];
                длительность = t;
                i++;
                Microsoft.Devices.VibrateController.Default.Start(t);
                if (i < режим.Length)
                {
                    длительность += режим[i];
                    i++;
                }
                System.Threading.Thread.Sleep(длительность);
                Microsoft.Devices.VibrateController.Default.Stop();
            }
        }
    }

    public static void вибрировать_очень_короткое()
    {
        if (!TELDERIA.Data.AppData.Instance.Settings.VibrationOn)
            return;
        // Setting the flag ends a pattern already playing at its next check, after its current
        // sleep.
        _прервать_вибрацию = true;
        _текущий_режим = _очень_короткая_витбрация;
        _события.Set();
    }

    public static void вибрировать_длинное()
    {
        if (!TELDERIA.Data.AppData.Instance.Settings.VibrationOn)
            return;
        _прервать_вибрацию = true;
        _текущий_режим = _длинная_витбрация;
        _события.Set();
    }
}

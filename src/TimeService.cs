using System;
using System.IO;
using UniRx;
using UnityEngine;
using Zenject;

public class TimeService {

  private const string SERVER_UTC_OFFSET_FILE = "/serverUtcOffset.txt";

  [Inject(Id = "Root")]
  private GameObject root;

  [Inject]
  private Encryptor encryptor;

  // Time to SystemTimeMinusTimeOffset mapping.
  // End users cannot change unityTime via system settings,
  // but can play with systemTime, so everywhere within the
  // code we should use unityTime and with usage of time offset
  // calculate systemTime because system time is more proper for
  // showing to player.
  // Flow case:
  // SomeItem buy --> write purchase time as Now (uses systemTime)-->
  //  --> change systemTime like 5 hours more --> NowMinusSystemTimeOffset
  // Calculates [Now (uses systemTime) - systemTimeOffset] --> value sames
  //
  // SystemTime and UnityTime measures are seconds for time passed since zero logical moment.
  // Unity time zero moment is game start.
  // System time zero moment is Ticks from utc datetime Now when this class instance initialized.
  private long zeroTicks;
  private float zeroUnityTime;
  private long serverUtcOffset;

  [Inject]
  private void Init() {
    LoadServerUtcOffset();
    SyncUnbiasedTime();

    Observable.NextFrame().Subscribe(_ => {
      this.SyncUnbiasedTime();
    }).AddTo(root);

    // Re-anchor one frame after resume so NowTicks counts from the corrected clock rather than
    // Unity time across the pause.
    Observable.EveryApplicationPause().Where(p => !p).DelayFrame(1).Subscribe(_ => {
      this.SyncUnbiasedTime();
    }).AddTo(root);
  }

  /// <summary>
  /// Reads the device clock on each call, while NowTicks only advances from the last sync by Unity
  /// time.
  /// </summary>
  public virtual DateTime NowUTC() {
    return DateTime.UtcNow.AddSeconds(-1f * UnbiasedTime.Instance.timeOffset).AddTicks(-serverUtcOffset);
  }

  public virtual long NowTicks() {
    // Ticks are 100 ns, so 2.5 s after the last sync adds 25,000,000 ticks.
    return zeroTicks + Convert.ToInt64((Time.unscaledTime - zeroUnityTime) * TimeSpan.TicksPerSecond) - serverUtcOffset;
  }

  public long SyncFromServerTime(long serverTicks) {
    try {      
      // Positive when the corrected local clock is ahead of the server, so subtracting it gives
      // server time.
      serverUtcOffset = DateTime.UtcNow.AddSeconds(-1f * UnbiasedTime.Instance.timeOffset).Ticks - serverTicks;
      // The offset is set before the write, so a failed save keeps it for this session only and
      // skips the resync.
      File.WriteAllText(SaveLoad.GetPersistentDataPath() + SERVER_UTC_OFFSET_FILE, encryptor.Encrypt(serverUtcOffset.ToString()));
      SyncUnbiasedTime();
    } catch (Exception e) {
      Debug.Log("Can't save server utc offset " + e.Message);
    }

    return serverUtcOffset;
  }

  public long ServerUtcOffset() {
    return serverUtcOffset;
  }

  public bool HasServerUtcOffset() {
    return File.Exists(SaveLoad.GetPersistentDataPath() + SERVER_UTC_OFFSET_FILE);
  }

  private void LoadServerUtcOffset() {
    if (HasServerUtcOffset()) {
      string content = String.Empty;
      string decrypted = String.Empty;
      try {
        content = File.ReadAllText(SaveLoad.GetPersistentDataPath() + SERVER_UTC_OFFSET_FILE);
        decrypted = encryptor.Decrypt(content);
        // On any read, decrypt or parse failure serverUtcOffset stays zero.
        serverUtcOffset = Convert.ToInt64(decrypted);
      } catch (Exception e) {
        Debug.Log("Can't read network utc offset " + e.Message);
      }
    }
  }

  private void SyncUnbiasedTime() {
    zeroTicks = DateTime.UtcNow.AddSeconds(-1f * UnbiasedTime.Instance.timeOffset).Ticks;
    zeroUnityTime = Time.unscaledTime;
  }
}

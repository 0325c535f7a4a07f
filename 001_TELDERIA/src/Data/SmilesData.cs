/*
 * Holds a fixed catalogue of animated emoticons, each with its text code, sprite position, frame
 * count and per-frame durations, and advances their animation one tick at a time. The static
 * constructor creates the shared registry list first and then builds every set of entries; each
 * instance constructor appends itself to that list. UpdateAll walks the list and calls Update on
 * each entry, so every constructed entry animates, including those reachable only through the
 * private arrays. AllSmiles and ToolbarSmiles are assembled from those arrays once the static
 * constructor has finished.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace TELDERIA.Data
{
	/// <summary>
	/// One emoticon entry. Its descriptive fields are readonly once built, and it carries mutable
	/// animation state (time and CurrentFrame) that the Update calls advance.
	/// </summary>
	public class SmilesData
	{
		/// <summary>
		/// Ticks counted since the current frame began. It is compared with
		/// FrameTimings[CurrentFrame] and reset to zero when the frame advances.
		/// </summary>
		private int time;
		public readonly string Alt;

		/// <summary>
		/// Offset of this entry's first frame in a shared frame sequence. In the agent set each
		/// value equals the previous entry's FirstFrameIndex plus its FrameCount, for example 0 +
		/// 16 = 16, 16 + 6 = 22, 22 + 6 = 28.
		/// </summary>
		public readonly int FirstFrameIndex;
		public readonly int FrameCount;
		/// <summary>
		/// Number of Update ticks each frame stays visible, one value per frame. Update reads
		/// FrameTimings[CurrentFrame], so the array must have at least FrameCount elements.
		/// </summary>
		public readonly int[] FrameTimings;
		/// <summary>
		/// Stored as given. Every entry within a set shares one value: 26 for the agent sets, 5 for
		/// ICQ and ICQToolbar, 4 for ICQExt.
		/// </summary>
		public readonly int FramesPerSide;
		public readonly int Id;
		public readonly int Index;
		public readonly SmileType Type;
		/// <summary>
		/// Zero-based frame now shown, kept in the range 0 to FrameCount - 1 by Update.
		/// </summary>
		public int CurrentFrame;

		public readonly string TextAlt;
		/// <summary>
		/// Registry of every instance ever constructed, in construction order. UpdateAll iterates
		/// it. It must exist before the first instance is created, because the constructor adds to
		/// it.
		/// </summary>
		private static List<SmilesData> list;

		/// <summary>
		/// AllSmiles joins four of the sets in order. ToolbarSmiles refers to the very same array
		/// object as the agent set, so changing an element through either name changes both.
		/// </summary>
		public static SmilesData[] AllSmiles,
		                           ToolbarSmiles;

		public static int ToolbarSmileSize;

		private static SmilesData[] agentSmiles,
		                            demoAgentSmiles,
		                            icqSmiles,
		                            icqExtSmiles,
		                            icqToolbarSmiles;

		/// <summary>
		/// When frameTimings is omitted, every frame lasts one tick. Id defaults to -1 and textAlt
		/// to null. The new instance adds itself to the shared list, so merely constructing one
		/// makes it part of UpdateAll.
		/// </summary>
		public SmilesData(string alt, int index, int frameCount, int firstFrameIndex, int framesPerSide, SmileType type, int[] frameTimings = null, int id = -1, string textAlt = null)
		{
			Alt            = alt;
			Index          = index;
			FrameCount     = frameCount;
			FirstFrameIndex = firstFrameIndex;
			FramesPerSide  = framesPerSide;
			Type           = type;
			// Enumerable.Repeat(1, frameCount) gives an array such as {1, 1, 1} for three frames,
			// so the frame advances on every Update call.
			FrameTimings   = frameTimings == null ? Enumerable.Repeat(1, frameCount).ToArray() : frameTimings;
			Id             = id;
			TextAlt        = textAlt;

			// Registration happens inside the constructor, so nothing else needs to add instances
			// to the list. It also means an instance stays in the list for the whole lifetime of
			// the type.
			list.Add(this);
		}

		#region SmileType enum

		/// <summary>
		/// Tags which set an entry was built for. The demo agent entries are created with Agent, so
		/// the AgentDemo value is never assigned in this class.
		/// </summary>
		public enum SmileType
		{
			Agent,
			ICQ,
			ICQExt,
			ICQToolbar,
			AgentDemo
		}

		#endregion

		#region Smiles

		/// <summary>
		/// Advances the animation by one tick. The counter is incremented first. When it reaches
		/// the current frame's duration it resets and the frame moves on. Wrapping is checked last,
		/// so CurrentFrame is already a valid index the next time FrameTimings is read. Example
		/// with timings {7, 1, 1, 1, 1, 1}: frame 0 is held for seven calls, then frames 1 to 5
		/// last one call each, and the sixth advance sets CurrentFrame to 6, which equals
		/// FrameCount, so it returns to 0.
		/// </summary>
		public void Update()
		{
			time++;

			// An exact equality test rather than greater-or-equal, so the counter must land on the
			// duration precisely for the frame to change.
			if (time == FrameTimings[CurrentFrame])
			{
				time = 0;
				CurrentFrame++;
			}

			// Sits outside the first if so the wrap always follows an advance within the same
			// call. For single-frame entries, each advance immediately returns CurrentFrame to 0.
			if (CurrentFrame == FrameCount)
			{
				CurrentFrame = 0;
			}
		}

		/// <summary>
		/// Ticks every registered entry once, in construction order. Each entry keeps its own
		/// counter, so entries sharing frames still animate independently.
		/// </summary>
		public static void UpdateAll()
		{
			foreach (var smile in list)
			{
				smile.Update();
			}
		}

		#endregion

		#region Static constructor

		/// <summary>
		/// Runs once, before the type is first used. The list assignment must come first, because
		/// every constructor call below appends to it.
		/// </summary>
		static SmilesData()
		{
			list = new List<SmilesData>();

			#region Old smile image

			// Agent set: 31 entries with Index 0 to 30, Ids 400 to 430 and text alternatives.
			// Their frames are laid out back to back, so the last entry ends at 611 + 22 = 633.
			agentSmiles = new[]
			                  {
				                  new SmilesData("O-)", 0, 16, 0, 26, SmileType.Agent, new[] { 9, 2, 16, 1, 6, 4, 1, 1, 1, 1, 1, 1, 1, 1, 12, 1 }, 400, "Ангелочек"),
				                  new SmilesData(":-)", 1, 6, 16, 26, SmileType.Agent, new[] { 7, 1, 1, 1, 1, 1 }, 426, "Улыбаюсь"),
				                  new SmilesData(":-(", 2, 6, 22, 26, SmileType.Agent, new[] { 20, 1, 2, 1, 24, 1 }, 422, "В печали"),
				                  new SmilesData(":p", 3, 16, 28, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 1, 8, 1 }, 403, "Дразнюсь"),
				                  new SmilesData(":D", 4, 22, 44, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 402, "Улыбка до ушей"),
				                  new SmilesData(":-[", 5, 14, 66, 26, SmileType.Agent, new[] { 10, 1, 8, 2, 1, 1, 1, 8, 1, 24, 1, 8, 8, 1 }, 404, "Смущаюсь"),
				                  new SmilesData(":-O", 6, 14, 80, 26, SmileType.Agent, new[] { 20, 1, 1, 1, 8, 1, 1, 1, 1, 8, 1, 1, 1, 24 }, 424, "Ой, ё"),
				                  new SmilesData(":'(", 7, 45, 94, 26, SmileType.Agent, new[] { 5, 2, 4, 1, 1, 1, 1, 1, 1, 1, 1, 1, 4, 4, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 8, 4, 1, 1, 1, 1, 1, 1, 1, 4, 1, 8, 1, 1, 1 }, 405, "Рыдаю"),
				                  new SmilesData("*CRAZY*", 8, 49, 139, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 406, "Сумасшествие"),
				                  new SmilesData("*DANCE*", 9, 8, 188, 26, SmileType.Agent, new[] { 2, 1, 1, 1, 1, 1, 1, 1 }, 407, "Танцую"),
				                  new SmilesData("]:->", 10, 26, 196, 26, SmileType.Agent, new[] { 10, 2, 4, 1, 16, 2, 8, 1, 1, 1, 1, 1, 1, 1, 1, 2, 1, 1, 8, 2, 4, 1, 1, 1, 8, 1 }, 408, "Чертовски злюсь"),
				                  new SmilesData("[:-}", 11, 20, 222, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 417, "Слушаю музыку"),
				                  new SmilesData(":-|", 12, 35, 242, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 411, "Ты что!"),
				                  new SmilesData("*THUMBS UP*", 13, 13, 277, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 413, "Ок!"),
				                  new SmilesData("*ROFL*", 14, 83, 290, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 420, "Лопну от смеха"),
				                  new SmilesData("*DONT_KNOW*", 15, 19, 373, 26, SmileType.Agent, new[] { 10, 1, 8, 1, 6, 4, 4, 2, 1, 8, 1, 1, 1, 1, 1, 8, 1, 1, 1 }, 427, "Не знаю"),
				                  new SmilesData(":-!", 16, 34, 392, 26, SmileType.Agent, new[] { 10, 2, 8, 8, 4, 2, 4, 8, 1, 1, 5, 1, 1, 1, 1, 6, 1, 1, 8, 1, 1, 1, 1, 1, 3, 5, 1, 1, 3, 1, 12, 4, 2, 6 }, 401, "Тошнит"),
				                  new SmilesData("8)", 17, 18, 426, 26, SmileType.Agent, new[] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 1, 1, 2, 1, 1, 1, 16 }, 409, "Я круче"),
				                  new SmilesData("*DRINK*", 18, 24, 444, 26, SmileType.Agent, new[] { 10, 2, 8, 1, 1, 2, 1, 2, 1, 2, 1, 1, 1, 1, 1, 1, 8, 3, 8, 1, 1, 1, 1, 1 }, 410, "Пиво"),
				                  new SmilesData("@}>-", 19, 1, 468, 26, SmileType.Agent, new[] { 10 }, 412, "Дарю цветочек"),
				                  new SmilesData(":-{}", 20, 14, 469, 26, SmileType.Agent, new[] { 20, 2, 24, 1, 1, 8, 6, 1, 1, 1, 1, 12, 1, 1 }, 414, "Целую"),
				                  new SmilesData("*KISSED*", 21, 19, 483, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 6, 4, 8, 1, 1, 8, 4, 5, 1, 1 }, 415, "Поцеловали"),
				                  new SmilesData("*JOKINGLY*", 22, 20, 502, 26, SmileType.Agent, new[] { 10, 2, 6, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 4, 1, 1, 1, 1 }, 416, "Хихикаю"),
				                  new SmilesData("*NO*", 23, 12, 522, 26, SmileType.Agent, new[] { 20, 1, 4, 1, 6, 1, 1, 1, 1, 1, 6, 1 }, 418, "Не-а"),
				                  new SmilesData("*PARDON*", 24, 13, 534, 26, SmileType.Agent, new[] { 14, 2, 8, 1, 1, 1, 1, 8, 2, 8, 3, 1, 1 }, 419, "Извини"),
				                  new SmilesData("*SIGH*", 25, 9, 547, 26, SmileType.Agent, new[] { 10, 1, 1, 16, 2, 4, 1, 1, 1 }, 421, "Мечтаю"),
				                  new SmilesData("*SCRATCH*", 26, 19, 556, 26, SmileType.Agent, new[] { 10, 2, 4, 1, 8, 1, 1, 1, 1, 2, 1, 2, 1, 2, 1, 2, 1, 1, 1 }, 423, "Надо подумать"),
				                  new SmilesData(">:o", 27, 21, 575, 26, SmileType.Agent, new[] { 5, 1, 4, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 4, 1, 1, 1 }, 425, "Кричу"),
				                  new SmilesData("%)", 28, 9, 596, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 }, 428, "В изнеможении"),
				                  new SmilesData(";-)", 29, 6, 605, 26, SmileType.Agent, new[] { 7, 2, 7, 1, 4, 1 }, 429, "Подмигиваю"),
				                  new SmilesData("*YAHOO*", 30, 22, 611, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 2, 1, 1, 1, 1, 1, 1, 3, 1 }, 430, "Уррра!")
			                  };

			// Nine entries that reuse the Index, FrameCount, FirstFrameIndex and timings of
			// particular agent entries (0, 3, 4, 6, 17, 19, 20, 21, 25) under different Alt
			// strings. They have no Id (stays -1) and no TextAlt.
			demoAgentSmiles = new[]
			                      {
				                      new SmilesData("O:-)", 0, 16, 0, 26, SmileType.Agent, new[] { 9, 2, 16, 1, 6, 4, 1, 1, 1, 1, 1, 1, 1, 1, 12, 1 }),
				                      new SmilesData(":-P", 3, 16, 28, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 1, 8, 1 }),
				                      new SmilesData(":-D", 4, 22, 44, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }),
				                      new SmilesData("=-O", 6, 14, 80, 26, SmileType.Agent, new[] { 20, 1, 1, 1, 8, 1, 1, 1, 1, 8, 1, 1, 1, 24 }),
				                      new SmilesData("8-)", 17, 18, 426, 26, SmileType.Agent, new[] { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 1, 1, 2, 1, 1, 1, 16 }),
				                      new SmilesData("@}->--", 19, 1, 468, 26, SmileType.Agent, new[] { 10 }),
				                      new SmilesData(":-{}", 20, 14, 469, 26, SmileType.Agent, new[] { 20, 2, 24, 1, 1, 8, 6, 1, 1, 1, 1, 12, 1, 1 }),
				                      new SmilesData(":-*", 21, 19, 483, 26, SmileType.Agent, new[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 6, 4, 8, 1, 1, 8, 4, 5, 1, 1 }),
				                      new SmilesData("*ROLLEYES*", 25, 9, 547, 26, SmileType.Agent, new[] { 10, 1, 1, 16, 2, 4, 1, 1, 1 })
			                      };

			// Static ICQ set: 24 single-frame entries whose Index and FirstFrameIndex both equal
			// their position, 0 to 23. Each timing of {1} means Update cycles straight back to
			// frame 0.
			icqSmiles = new[]
			                {
				                new SmilesData(":-)", 0, 1, 0, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":-|", 1, 1, 1, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":-(", 2, 1, 2, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":P",  3, 1, 3, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":'(", 4, 1, 4, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("]:->", 5, 1, 5, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":-\\", 6, 1, 6, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("[:-}", 7, 1, 7, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("*THUMBS UP*", 8, 1, 8, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("@}>-", 9, 1, 9, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("@=", 10, 1, 10, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("O-)", 11, 1, 11, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(" *DRINK*", 12, 1, 12, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":-O", 13, 1, 13, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":X", 14, 1, 14, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":D", 15, 1, 15, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(";-)", 16, 1, 16, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":-!", 17, 1, 17, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("8)", 18, 1, 18, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":-{}", 19, 1, 19, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(":-[", 20, 1, 20, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("*TIRED*", 21, 1, 21, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData("*IN LOVE*", 22, 1, 22, 5, SmileType.ICQ, new[] { 1 }),
				                new SmilesData(">:O", 23, 1, 23, 5, SmileType.ICQ, new[] { 1 })
			                };

			// ICQExt set: 16 single-frame entries, positions 0 to 15, with 4 as the FramesPerSide
			// value.
			icqExtSmiles = new[]
			                {
				                new SmilesData(":)", 0, 1, 0, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":|", 1, 1, 1, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":(", 2, 1, 2, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":-P", 3, 1, 3, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":'-(", 4, 1, 4, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":\\", 5, 1, 5, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData("@}->", 6, 1, 6, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData("O)", 7, 1, 7, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":O", 8, 1, 8, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(";)", 9, 1, 9, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":!", 10, 1, 10, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData("8-)", 11, 1, 11, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":-*", 12, 1, 12, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":[", 13, 1, 13, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData(":-@", 14, 1, 14, 4, SmileType.ICQExt, new[] { 1 }),
				                new SmilesData("=-O", 15, 1, 15, 4, SmileType.ICQExt, new[] { 1 })
			                };

			// Same 24 Alt strings, indices and frame offsets as the ICQ set, but tagged
			// ICQToolbar. These are separate instances, and all of them are registered in the list
			// as well.
			icqToolbarSmiles = new[]
			                {
				                new SmilesData(":-)", 0, 1, 0, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":-|", 1, 1, 1, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":-(", 2, 1, 2, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":P", 3, 1, 3, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":'(", 4, 1, 4, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("]:->", 5, 1, 5, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":-\\", 6, 1, 6, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("[:-}", 7, 1, 7, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("*THUMBS UP*", 8, 1, 8, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("@}>-", 9, 1, 9, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("@=", 10, 1, 10, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("O-)", 11, 1, 11, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(" *DRINK*", 12, 1, 12, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":-O", 13, 1, 13, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":X", 14, 1, 14, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":D", 15, 1, 15, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(";-)", 16, 1, 16, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":-!", 17, 1, 17, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("8)", 18, 1, 18, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":-{}", 19, 1, 19, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(":-[", 20, 1, 20, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("*TIRED*", 21, 1, 21, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData("*IN LOVE*", 22, 1, 22, 5, SmileType.ICQToolbar, new[] { 1 }),
				                new SmilesData(">:O", 23, 1, 23, 5, SmileType.ICQToolbar, new[] { 1 })
			                };

			// Union compares with default equality. The class does not override Equals, so that is
			// reference equality, and every instance from the four arrays is kept, in array order:
			// 31 + 9 + 24 + 16 = 80 entries. The ICQToolbar set is not part of the union.
			AllSmiles = agentSmiles.Union(demoAgentSmiles).Union(icqSmiles).Union(icqExtSmiles).ToArray();

			// Assigns the agent array itself rather than a copy, so ToolbarSmiles holds the same
			// 31 entries in the same order.
			ToolbarSmiles = agentSmiles;
			#endregion

			// Set after the sets are built. It is a plain public static field, so other code can
			// change it.
			ToolbarSmileSize = 32;
		}

		#endregion
	}
}

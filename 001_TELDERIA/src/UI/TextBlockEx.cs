/*
 * Lays out chat messages as a custom panel. Each message's text is split by MessageRegex into
 * plain runs, inline smiles and links, and every piece becomes a child TextBlock or Image.
 * MeasureOverride computes each child's rectangle and stores it in _dic, and ArrangeOverride
 * applies it. Layout uses rows spaced Height apart, tracking an x offset within the current row
 * and a row index passed by ref through the output helpers. Any change to Messages, its items or
 * the available width clears the children and _dic, so the next measure rebuilds everything. Http
 * and https links are probed once per Uri through the shared _links cache; when a probe reports
 * back, the panel clears itself and shows the link as an image or a labelled text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using Helper;
using TELDERIA.Server;

namespace TELDERIA.UI
{
  public class TextBlockEx : Panel
  {
    /// <summary>
    /// Vertical pitch of layout rows: row index r is placed at y = r * Height, and attachment
    /// images advance the row index by their height divided by this value, rounded up.
    /// </summary>
    private const double Height = 32.333;

    /// <summary>
    /// Shared by every instance and keyed by absolute Uri. An entry is added before its probe
    /// starts, so a link is probed at most once; nothing in this class removes entries.
    /// </summary>
    private static readonly Dictionary<Uri, LinkInfo> _links = new Dictionary<Uri, LinkInfo>();

    /// <summary>
    /// Smile keys come first, so alternation order makes a smile win over a URL starting at the
    /// same index; each URL alternative runs up to the next whitespace.
    /// </summary>
    internal static Regex MessageRegex;

    /// <summary>
    /// Содержимое переписки.
    /// </summary>
    public static readonly DependencyProperty MessagesProperty;

    /// <summary>
    /// Layout rectangle of each child. It must hold an entry for every element in Children because
    /// ArrangeOverride looks each child up by key, so the output helpers fill both together and
    /// Clear empties both.
    /// </summary>
    private Dictionary<UIElement, Rect> _dic;

    /// <summary>
    /// Width of the current layout; a different available width in MeasureOverride drops all
    /// children so the lines wrap again.
    /// </summary>
    private double _lastActualWidth;

    /// <summary>
    /// Инициализирует новый экземпляр класса.
    /// </summary>
    public TextBlockEx()
    {
      VerticalAlignment = VerticalAlignment.Top;
      HorizontalAlignment = HorizontalAlignment.Stretch;
      _dic = new Dictionary<UIElement, Rect>();
    }

    /// <summary>
    /// Статический конструктор.
    /// </summary>
    static TextBlockEx()
    {
      var reg = @"(";
      var delimiter = ")|(";
      // The escaped keys are joined as (a)|(b)|..., giving each smile its own group, and the URL
      // alternatives follow the last one.
      MessageRegex = new Regex(reg + string.Join(delimiter, SmileElement.InlineSmiles.Keys.Select(Regex.Escape)) + ")|(www.\\S+)|(http://\\S+)|(ftp://\\S+)|(https://\\S+)|(zune://\\S+)", RegexOptions.IgnoreCase);

      MessagesProperty = DependencyProperty.Register("Messages", typeof(InstantMessagesGroup), typeof(TextBlockEx), new PropertyMetadata(OnMessagesChanged));
    }

    /// <summary>
    /// Вызывает обновление визуального отображения управления при изменении <see cref="P:TELDERIA.UI.TextBlockEx.Messages"/>.
    /// </summary>
    /// <param name="d">Объект, свойство которого изменилось.</param>
    /// <param name="e">Данные о событии.</param>
    private static void OnMessagesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((TextBlockEx)d).OnMessagesChanged((InstantMessagesGroup)e.OldValue);
    }

    /// <summary>
    /// Обработчик событий, вызываемого при изменении свойства <see cref="P:TELDERIA.UI.TextBlockEx.Messages"/>.
    /// </summary>
    /// <param name="oldMessages">Значения свойства до его изменения.</param>
    private void OnMessagesChanged(InstantMessagesGroup oldMessages)
    {
      // Detaches from the replaced group so its later updates no longer clear this panel.
      if (oldMessages != null)
      {
        oldMessages.Updated -= OnSourceChanged;
        oldMessages.CollectionChanged -= OnSourceChanged;
      }

      if (Messages != null)
      {
        Messages.Updated += OnSourceChanged;
        Messages.CollectionChanged += OnSourceChanged;
      }
      // The content is rebuilt lazily: clearing leaves _dic empty, which makes the next
      // MeasureOverride run the full layout.
      Clear();
    }

    /// <summary>
    /// Возвращает или задает содержимое переписки.
    /// </summary>
    public InstantMessagesGroup Messages
    {
      get { return (InstantMessagesGroup)GetValue(MessagesProperty); }
      set { SetValue(MessagesProperty, value); }
    }

    /// <summary>
    /// Очищает панель перед обновлением.
    /// </summary>
    internal void Clear()
    {
      var col = Children;
      col.Clear();
      _dic.Clear();
      InvalidateMeasure();
    }

    /// <summary>
    /// Lays out text[index..length) in style, one TextBlock per row fragment. position is the x
    /// offset in the current row and position2 the row index; both return by ref so the next call
    /// continues from there. start is the first character not yet emitted and oldPosition the x
    /// where that pending run begins, so a fragment is only created at a row break or at the end.
    /// Example: if "hello world" overflows inside "world", the scan backs up to the space, emits
    /// "hello " on this row and carries "world" to the next row.
    /// </summary>
    private void InlineOutput(string text, int index, int length, Size availableSize, jo style, ref double position, ref int position2, HyperlinkHelper link = null)
    {
      double maxWidth = availableSize.Width;

      var oldPosition = position;
      var start = index;

      for (var i = index; i < length; i++)
      {
        double curPos;
        var ch = text[i];

        try
        {
          // Adds the advance from style.drv; any exception from that lookup falls back to
          // style.dry for the character.
          curPos = position + style.drv[ch];
        }
        catch
        {
          if (ch == '\t')
          {
            var advance = style.dry(' ') * 4;
            curPos = (ushort)(((position / advance) + 1) * advance);
          }
          else
          {
            var advance = style.dry(ch);
            curPos = position + advance;
          }
        }

        // A character that fits and is not a newline only extends the pending run; anything else
        // ends the current row.
        if (curPos <= maxWidth && ch != '\n')
        {
          position = curPos;
        }
        else
        {
          if (ch != '\n')
          {
            var i1 = i;
            // Overflow on whitespace: the whole whitespace run stays at the end of this row, and
            // the next row begins at the first non-whitespace character.
            if (char.IsWhiteSpace(text[i]))
            {
              i++;
              for (; i < length && char.IsWhiteSpace(text[i]); i++) ;
              OutputText(oldPosition, position2, availableSize, style, text.Substring(start, i - start), link);
              start = i;
            }
            else
            {
              // Overflow inside a word: scan back to the last whitespace of the pending run so
              // that the row breaks between words.
              i--;

              for (; i > start && i > index && !char.IsWhiteSpace(text[i]); i--) ;

              // No whitespace found. If the run began at the row's left edge, the word is wider
              // than a row and is cut at the overflowing character; otherwise nothing is emitted
              // here and the whole run moves to the next row.
              if (i == start)
              {
                if (oldPosition == 0.0d)
                  i = i1;
                else
                  oldPosition = 0.0d;
              }

              // Emits the run up to and including the found whitespace or cut character; the rest
              // starts the next row.
              if (i > start)
              {
                i++;
                OutputText(oldPosition, position2, availableSize, style, text.Substring(start, i - start), link);
              }
              else
              {
                while (i < length && char.IsWhiteSpace(text[i]))
                {
                  i++;
                }
              }
              start = i;
            }
          }
          else
          {
            // A newline emits the pending run without the newline and starts the next run after
            // it; for an empty run only the row advances, so blank lines still take a row.
            if (i > start)
            {
              OutputText(oldPosition, position2, availableSize, style, text.Substring(start, i - start), link);
            }
            start = i + 1;
          }

          // Every branch above ends the row: move to the next row index and reset both x offsets.
          position2++;
          position = 0d;
          oldPosition = 0.0d;
        }
      }

      if (length > start)
      {
        // The tail's start plus its measured width becomes the x offset that the next call for
        // this message continues from.
        position = OutputText(oldPosition, position2, availableSize, style, text.Substring(start, length - start), link) + oldPosition;
      }
    }


    /// <summary>
    /// Creates one text fragment styled by style.drx, measures it against the available size and
    /// records its rectangle at x = position on row value; returns the measured width so callers
    /// can advance x.
    /// </summary>
    private double OutputText(double position, int value, Size availableSize, jo style, string text, HyperlinkHelper link)
    {
      var element = new TextBlock();

      style.drx(element);

      element.Text = text;
      element.Foreground = new SolidColorBrush(Colors.Black);
      Children.Add(element);

      element.Measure(availableSize);
      this._dic.Add(element, new Rect(position, value * Height, element.DesiredSize.Width, element.DesiredSize.Height));

      // attach hyperlink helper
      if (link != null)
      {
        // All fragments of a wrapped link register with the same helper so they highlight
        // together.
        link.AttachTextBlock(element);
      }

      return element.DesiredSize.Width;
    }

    /// <summary>
    /// Places a smile of fixed SmileWidth by SmileHeight at x = position on row value; the caller
    /// handles wrapping and advances x.
    /// </summary>
    private void InlineOutput(double position, int value, Size availableSize, SmileElement element)
    {
      var obj = new Image { Source = element.ToolbarImage };

      obj.Width = SmileElement.SmileWidth;
      obj.Height = SmileElement.SmileHeight;
      Children.Add(obj);
      obj.Measure(availableSize);

      _dic.Add(obj, new Rect(position, value * Height, obj.DesiredSize.Width, obj.DesiredSize.Height));
    }

    /// <summary>
    /// Places a link image at the left edge of row position, scaled uniformly within 290 by 150,
    /// and moves the row index past it. Example: an image measured 150 high spans 150 / 32.333 ≈
    /// 4.64, rounded up to 5 rows.
    /// </summary>
    private void InlineOut(LinkInfo info, Size availableSize, ref int position)
    {
      var obj = new Image { Source = info.image };

      obj.MaxHeight = 150;
      obj.MaxWidth = 290;
      obj.Stretch = Stretch.Uniform;
      // The Tag carries the LinkInfo so the tap handler can find the target Uri.
      obj.Tag = info;
      obj.Tap += OnAttachmentTapped;
      Children.Add(obj);
      obj.Measure(availableSize);
      _dic.Add(obj, new Rect(0, position * Height, obj.DesiredSize.Width, obj.DesiredSize.Height));
      position += (int)Math.Ceiling(obj.DesiredSize.Height / Height);
    }

    /// <summary>
    /// Opens the image's link through Navigate.cht; a sender that is not an Image, or a Tag that is
    /// not a LinkInfo, is ignored by the empty catches.
    /// </summary>
    private void OnAttachmentTapped(object sender, GestureEventArgs e)
    {
      try
      {
        var img = (Image)sender;
        var info = (LinkInfo)img.Tag;
        Navigate.cht(null, info.uri);
      }
      catch (InvalidCastException)
      {

      }
      catch (NullReferenceException)
      {

      }
    }

    /// <summary>
    /// При переопределении в производном классе измеряет размер этого элемента FrameworkElement и разрешает его дочерним Content для визуализации.
    /// </summary>
    /// <returns>
    /// Указанный элемент управления <see cref="T:System.Windows.Size"/>.
    /// </returns>
    /// <param name="availableSize">Доступный размер, который может предоставить родительский элемент. Могут быть указаны также элементы бесконечной величины, что указывает на неограниченный размер дочерних элементов в направлении оси X и Y.</param>
    protected override Size MeasureOverride(Size availableSize)
    {
      double width = availableSize.Width;
      // A zero width cannot be laid out, so the available size is returned unchanged and no
      // children are built.
      if (width == default(double))
      {
        return availableSize;
      }

      var source = Messages;

      if (_lastActualWidth != availableSize.Width)
      {
        Clear();
      }

      // Layout runs only when nothing is cached; otherwise the existing rectangles are reused and
      // only the desired size is recomputed.
      if (_dic.Count == 0 && source != null && source.Count > 0)
      {
        int position = 0;

        _lastActualWidth = availableSize.Width;

        foreach (var message in source)
        {
          // CRLF and lone CR become LF, so InlineOutput only breaks rows on '\n'.
          var text = message.Text.Replace("\r\n", "\n").Replace('\r', '\n');

          // Each message starts at the left edge, while the row index carries over from the
          // previous message.
          double curPosition = 0;

          int lastEnd = 0;
          var matches = MessageRegex.Matches(text);
          foreach (Match match in matches)
          {
            var begin = match.Index;
            if (begin > lastEnd)
            {
              // output
              InlineOutput(text, lastEnd, begin, availableSize, jo.drs, ref curPosition, ref position);
            }
            try
            {
              // Throws KeyNotFoundException for a match that is not a smile key; the catch below
              // then treats it as a link.
              var snum = SmileElement.InlineSmiles[match.Value];
              var inc = curPosition + SmileElement.SmileWidth;
              // A smile that would pass the layout width goes to a new row and occupies its first
              // SmileWidth.
              if (inc > _lastActualWidth)
              {
                position++;
                InlineOutput(0.0d, position, availableSize, snum);
                curPosition = SmileElement.SmileWidth;
              }
              else
              {
                InlineOutput(curPosition, position, availableSize, snum);
                curPosition = inc;
              }

              lastEnd = begin + match.Length;
            }
            catch
            {
              var nc = match.Length;

              try
              {
                for (; nc > 0 && match.Value[nc - 1] == '.'; --nc) ;

                var url = nc == match.Length ? match.Value : match.Value.Substring(0, nc);
                if (url.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
                  url = "http://" + url;
                var uri = new Uri(url, UriKind.Absolute);
                var helper = new HyperlinkHelper(uri);
                try
                {
                  // Throws KeyNotFoundException for a link not yet cached; a finished image probe
                  // is shown as an attachment image.
                  var info = _links[uri];
                  if (info.done)
                  {
                    InlineOut(info, availableSize, ref position);
                  }
                  else
                  {
                    // While a probe has not stored its label, simple is null, so s.Length throws
                    // and the catch below shows the raw link text instead.
                    var s = info.simple;
                    InlineOutput(s, 0, s.Length, availableSize, jo.drt, ref curPosition, ref position, helper);
                  }
                }
                catch
                {
                  // Only http and https links are probed. The entry is cached before Check so no
                  // later pass starts a second request, and this panel subscribes to its
                  // completion.
                  if (!_links.ContainsKey(uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                  {
                    var newInfo = new LinkInfo(uri);
                    newInfo.Completed += bl_Completed;
                    _links.Add(uri, newInfo);
                    newInfo.Check();
                  }
                  // Lays out the link as it appears in the text, from its start to the trimmed
                  // end, in style jo.drt with the hyperlink helper.
                  InlineOutput(text, begin, match.Index + nc, availableSize, jo.drt, ref curPosition, ref position, helper);
                }
              }
              catch
              {
                InlineOutput(match.Value, 0, match.Length, availableSize, jo.drs, ref curPosition, ref position);
              }

              lastEnd = begin + nc;
            }
          }
          // Remaining text after the last match; the increment below starts the next message on a
          // fresh row.
          InlineOutput(text, lastEnd, text.Length, availableSize, jo.drs, ref curPosition, ref position);
          position++;
        }
      }
      Size desiredSize;

      try
      {
        // Height is the lowest bottom edge among all children; Max throws on an empty _dic, and
        // the catch turns that into zero height.
        desiredSize = new Size(availableSize.Width, _dic.Values.Max(rect => rect.Bottom));
      }
      catch
      {
        desiredSize = new Size(availableSize.Width, 0);
      }
      return desiredSize;
    }

    /// <summary>
    /// For images this runs twice: first when the BitmapImage is created with loaded still false,
    /// which only clears so the Image element gets laid out; then after the image opens or fails,
    /// which unsubscribes and calls Track on the nearest ChatPage ancestor. Each call clears so the
    /// next measure shows the updated LinkInfo.
    /// </summary>
    private void bl_Completed(object sender, EventArgs e)
    {
      var a = (LinkInfo)sender;
      if (a.loaded)
      {
        a.Completed -= bl_Completed;
        // The search starts at the visual parent of this panel's logical Parent and climbs until a
        // ChatPage is found or the chain ends.
        var obj = VisualTreeHelper.GetParent(this.Parent) as FrameworkElement;
        while (obj != null)
        {
          var f = obj as ChatPage;
          if (f != null)
          {
            f.Track();
            break;
          }
          obj = VisualTreeHelper.GetParent(obj) as FrameworkElement;
        }
      }
      Clear();
    }

    /// <summary>
    /// Переопределяется в производном классе, что позволяет предоставлять поведение системы компоновки для подклассов FrameworkElement.
    /// </summary>
    /// <returns>
    /// Фактический размер, использованный элементом в ходе компоновки дочерних элементов.
    /// </returns>
    /// <param name="finalSize">Конечный размер, при котором родительский объект будет компоновать визуально этот элемент FrameworkElement и его элементы дочернего Content.</param>
    protected override Size ArrangeOverride(Size finalSize)
    {
      foreach (UIElement child in Children)
      {
        // The indexer throws for any child that has no rectangle in _dic.
        child.Arrange(_dic[child]);
      }
      return base.ArrangeOverride(finalSize);
    }

    private void OnSourceChanged(object sender, EventArgs e)
    {
      // Clear is queued on the panel's dispatcher rather than run inside the raising call.
      Dispatcher.BeginInvoke(Clear);
    }

    private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      Dispatcher.BeginInvoke(Clear);
    }

    /// <summary>
    /// One instance per link occurrence. It collects every TextBlock the link was split into, so
    /// pressing, releasing or leaving any of them recolors all of them, and tapping opens the Uri
    /// through Navigate.cht.
    /// </summary>
    public class HyperlinkHelper
    {
      private readonly List<TextBlock> _textBlocks;

      private readonly Uri _uri;

      public HyperlinkHelper(Uri uri)
      {
        _textBlocks = new List<TextBlock>();
        _uri = uri;
      }

      /// <summary>
      /// Shared by all helpers: black for the normal state, light gray while pressed.
      /// </summary>
      static SolidColorBrush StdBrush = new SolidColorBrush(Colors.Black);
      static SolidColorBrush HigBrush = new SolidColorBrush(Colors.LightGray);

      public void AttachTextBlock(TextBlock textblock)
      {
        _textBlocks.Add(textblock);
        textblock.MouseLeftButtonDown += OnLeftButtonDown;
        textblock.MouseLeftButtonUp += OnLeftButtonUp;
        textblock.MouseLeave += OnMouseLeave;
        textblock.Tap += (a, d) => Navigate.cht(null, _uri);
      }

      private void OnMouseLeave(object a, MouseEventArgs d)
      {
        foreach (var tb in _textBlocks)
        {
          tb.Foreground = new SolidColorBrush(Colors.Black);
        }
      }

      private void OnLeftButtonDown(object a, MouseButtonEventArgs d)
      {
        foreach (var tb in _textBlocks)
        {
          tb.Foreground = HigBrush;
        }
      }

      private void OnLeftButtonUp(object a, MouseButtonEventArgs d)
      {
        foreach (var tb in _textBlocks)
        {
          tb.Foreground = StdBrush;
        }
      }
    }

    /// <summary>
    /// Probe result for one link. done means image holds a BitmapImage to show. loaded false with
    /// done true means the image was created but has not yet opened or failed. simple is the text
    /// label.
    /// </summary>
    private class LinkInfo
    {
      #region Simplicity - Вся кухня со ссылками

      /// <summary>
      /// An image whose reported Content-Length exceeds this limit is shown as a text label instead
      /// of being downloaded.
      /// </summary>
      private const int MaxImageSize = 128 * 1024;
      public BitmapImage image;
      public Uri uri;
      public bool done;
      public bool loaded;
      public string simple;
      private HttpWebRequest wr;

      public LinkInfo(Uri uri)
      {
        this.uri = uri;
      }

      internal void Check()
      {
        // An asynchronous HEAD request fetches only the headers for length and content type;
        // OnResponse runs in the request's callback.
        wr = WebRequest.CreateHttp(uri);
        wr.Method = "HEAD";
        wr.BeginGetResponse(OnResponse, this);
        done = false;
      }

      private void OnResponse(IAsyncResult asyncResult)
      {
        // Subscribers are read once here and the same handler is raised from every later callback.
        EventHandler handler = Completed;

        try
        {
          var response = wr.EndGetResponse(asyncResult);
          var lenstr = response.Headers[HttpRequestHeader.ContentLength];
          int len;
          // Binary units, one decimal below 100 of a unit and none from 100 up. Example: 1536
          // bytes gives "1.5 KiB" and 204800 gives "200 KiB".
          if (int.TryParse(lenstr, out len) && len > 0)
          {
            if (len < 1024)
            {
              simple = string.Format("{0} ({1} B)", uri, len);
            }
            else
            {
              float klen = len / 1024f;
              if (klen < 100)
              {
                simple = string.Format("{0} ({1:F1} KiB)", uri, klen);
              }
              else if (klen < 1024)
              {
                simple = string.Format("{0} ({1:F0} KiB)", uri, klen);
              }
              else
              {
                float mlen = klen / 1024;
                if (mlen < 100)
                {
                  simple = string.Format("{0} ({1:F1} MiB)", uri, mlen);
                }
                else if (mlen < 1024)
                {
                  simple = string.Format("{0} ({1:F0} MiB)", uri, mlen);
                }
                else
                {
                  float glen = mlen / 1024;
                  if (glen < 100)
                  {
                    simple = string.Format("{0} ({1:F1} GiB)", uri, glen);
                  }
                  else if (glen < 1024)
                  {
                    simple = string.Format("{0} ({1:F0} GiB)", uri, glen);
                  }
                }
              }
            }
          }
          else
          {
            // For a missing, unparsable or zero length, the label is the bare Uri and len stays 0.
            simple = uri.ToString();
          }
          loaded = true;
          // JPEG and PNG within the limit become images; a missing length leaves len at 0, which
          // also passes the check.
          switch (response.ContentType.ToLower())
          {
            case "image/jpeg":
            case "image/jpg":
            case "image/png":
              if (len <= MaxImageSize)
              {
                // BitmapImage is created on the UI thread through the dispatcher. done is set
                // before the image opens, so the next layout already shows the Image element,
                // while loaded stays false until ImageOpened or ImageFailed.
                loaded = false;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                  {
                    image = new BitmapImage(uri);
                    done = true;
                    image.ImageOpened += OnLoaded;
                    image.ImageFailed += OnFailed;
                    if (handler != null)
                    {
                      handler(this, EventArgs.Empty);
                    }
                  });
                return;
              }
              break;
          }
          if (handler != null)
          {
            // Non-image or oversized content is reported on the UI thread with only the text
            // label.
            Deployment.Current.Dispatcher.BeginInvoke(() => handler(this, EventArgs.Empty));
          }
        }
        catch (WebException)
        {
          // A failed request still completes: the link shows as plain Uri text, and the cache
          // entry remains, so it is not probed again.
          loaded = true;
          done = false;
          simple = uri.ToString();
          if (handler != null)
          {
            Deployment.Current.Dispatcher.BeginInvoke(() => handler(this, EventArgs.Empty));
          }
        }
      }

      private void OnFailed(object sender, ExceptionRoutedEventArgs e)
      {
        // The image failed after its element was shown; done false makes the next layout show the
        // text label instead.
        done = false;
        loaded = true;

        var handler = Completed;
        if (handler != null)
        {
          handler(this, EventArgs.Empty);
        }
      }

      private void OnLoaded(object sender, RoutedEventArgs e)
      {
        // The image opened; loaded true lets the panel unsubscribe and notify its ChatPage.
        done = true;
        loaded = true;

        var handler = Completed;
        if (handler != null)
        {
          handler(this, EventArgs.Empty);
        }
      }

      /// <summary>
      /// Событие, которое вызывается по завершении проверки ссылки.
      /// </summary>
      public event EventHandler Completed;

      #endregion
    }
  }
}

/*
 * Runs a shared whiteboard window: an InkCanvas whose local pen and eraser gestures are sent to
 * the Nemo service, and whose server lines are drawn back onto the canvas. Mouse positions are
 * scaled to a 0–1000 relative space and buffered. Four points at a time are sent, through
 * startDrawing first and continueDrawing afterwards, and a finished stroke is closed with
 * continueDrawing(..., true). Incoming lines are keyed by sender id and sequence, and their color
 * and width are cached. A line is either appended to the stroke tagged with that key or, when its
 * color is White, used as an eraser path. mIsFirstAlreadySend and mIgnoreSelfLineFromServer carry
 * state between the mouse handlers, the stroke handler and the server callbacks.
 */
using log4net;
using FenmeVex.ViewModel;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FenmeVex.View
{
	/// <summary>
	/// Interaction logic for WhiteboardWindow.xaml
	/// </summary>
	public partial class WhiteboardWindow : Window
	{
        /// <summary>
        /// Logger named after the class's short type name.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(WhiteboardWindow).Name);
        /// <summary>
        /// Widths are in canvas units; the eraser and pencil values also become the width sent by
        /// startDrawing, because it sends DefaultDrawingAttributes.Width.
        /// </summary>
        private const int ERASER_WIDTH = 15;
        private const int PENCIL_WIDTH = 2;
        private const int HIGHLIGHTER_WIDTH = 15;

        /// <summary>
        /// Key for stroke property data; strokes built from server data are tagged under it with
        /// their line id so later chunks of the same line can find them.
        /// </summary>
        private Guid mlinePropertyid = new Guid("10B8A7E4-AE32-40D6-82A2-6B8DFD3FEC27");
        /// <summary>
        /// Local points already in relative 0–1000 coordinates, filled on button down and mouse
        /// move, flushed in groups of four and drained on button up in erase mode.
        /// </summary>
        private List<Point> mDrawingPointList = new List<Point>();
        /// <summary>
        /// Line id (from GetLineId) to the color and width the server defined for that line; only
        /// onWhiteboardAllLinesCleared empties it.
        /// </summary>
        private Dictionary<string, DrawingAttributes> mlineDrawingAttributeDict = new Dictionary<string, DrawingAttributes>();
        /// <summary>
        /// Links toolbar colors to their wire strings and WPF colors; ConvertToRGBAColorString and
        /// ConvertToColor search it in opposite directions.
        /// </summary>
        private Dictionary<WhiteboardColorType, WhiteboardColorData> mColorDictionary =
            new Dictionary<WhiteboardColorType, WhiteboardColorData>();

        /// <summary>
        /// Becomes true once this client has sent points; while true, server lines whose id equals
        /// CurrentUid are skipped because they are already on the local canvas. Only Reset sets it
        /// back to false.
        /// </summary>
        private bool mIgnoreSelfLineFromServer = false;
        /// <summary>
        /// False means the next four-point flush must call startDrawing with color and width; set
        /// true after that call and back to false when a stroke ends.
        /// </summary>
        private bool mIsFirstAlreadySend = false;
        
        private WhiteboardToolbar mToolbar;
        private StopShareToolbar mStopShareToolbar;

        private int mWidthFromServer;
        private int mHeightFromServer;

        public WhiteboardWindow()
		{
            InitializeComponent();

            // Handlers are attached before the color dictionary is filled, but neither can run
            // before the constructor returns.
            this.Loaded += new RoutedEventHandler(WhiteboardWindow_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(WhiteboardWindow_Closing);
           
            // Must be filled before any toolbar color change or server line, since both index into
            // the dictionary.
            InitializeColorDictionary();

            //根据客户化设定窗口Title
            if(!AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().TorreRaCustomizedName))
            {
                // Reached only when the customization key differs from the TorreRa name; a key
                // matching none of the three names below leaves the title from the XAML in place.
                if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
                {
                    this.Title = (String)System.Windows.Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
                {
                    this.Title = (String)System.Windows.Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
                {
                    this.Title = (String)System.Windows.Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                }
            }
        }

        private void InitializeColorDictionary()
        {
            // Clearing first lets the method run again without Add throwing on duplicate keys.
            mColorDictionary.Clear();

            // White is the only entry built from an explicit Color; it is also the eraser marker:
            // startDrawing sends its string in erase mode, and remote lines with this color are
            // treated as erase paths.
            mColorDictionary.Add(WhiteboardColorType.White, new WhiteboardColorData("#0", Colors.White));
            mColorDictionary.Add(WhiteboardColorType.Yellow, new WhiteboardColorData("#ffc766ff"));
            mColorDictionary.Add(WhiteboardColorType.LightYellow, new WhiteboardColorData("#ffc7667f"));
            mColorDictionary.Add(WhiteboardColorType.Black, new WhiteboardColorData("#181818ff"));
            mColorDictionary.Add(WhiteboardColorType.LightBlack, new WhiteboardColorData("#1818187f"));
            mColorDictionary.Add(WhiteboardColorType.Blue, new WhiteboardColorData("#2081bfff"));
            mColorDictionary.Add(WhiteboardColorType.LightBlue, new WhiteboardColorData("#2081bf7f"));
            mColorDictionary.Add(WhiteboardColorType.Red, new WhiteboardColorData("#ff6666ff"));
            mColorDictionary.Add(WhiteboardColorType.LightRed, new WhiteboardColorData("#ff66667f"));
        }

        /// <summary>
        /// Dropping the attribute cache as well means a later chunk of an old line id, without its
        /// own color and width, is logged as an error instead of being drawn.
        /// </summary>
        public void onWhiteboardAllLinesCleared()
        {
            // clear inkCanvas
            mInkCanvas.Strokes.Clear();
            mlineDrawingAttributeDict.Clear();
        }

        /// <summary>
        /// Server callback for one chunk of a line: it caches the line's attributes if the chunk
        /// defines them, then erases or draws the chunk's points using the cached entry.
        /// </summary>
        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            // Own lines are filtered only after this client has sent something; before that they
            // are drawn like any other sender's.
            if (mIgnoreSelfLineFromServer)
            {
                // 不处理自己的划线直接忽略
                if (CurrentUid.Equals(data.id, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
            }

            string definedColorStr = string.Empty;
            int definedWidth = 0;
            // Example: id "u1" with seq 3 gives the key "u1&seq=3", so each sender's lines stay
            // separate.
            string lineId = GetLineId(data.id, data.seq);

            // update or add line color and width
            if(data.IsColorAndWidthDefined(out definedColorStr, out definedWidth)) 
            {
                UpdateLineDrawingAttributeDict(lineId, definedColorStr, definedWidth);
            }
            
            if (mlineDrawingAttributeDict.ContainsKey(lineId))
            {
                Color color = mlineDrawingAttributeDict[lineId].Color;
                // White marks an eraser line, matching what the sender sends in EraseByPoint mode.
                if (color == Colors.White)
                {
                    // erase
                    double eraserWidth = this.ConvertToCanvasValue(mlineDrawingAttributeDict[lineId].Width);
                    this.EraseLineByPointsFromServer(data.p, eraserWidth);
                }
                else
                {
                    // draw
                    this.DrawLineByPointsFromServer(data.p, lineId);
                }
            }
            else
            {
                // Points of an undefined line are dropped; only the log records them.
                log.Error(string.Format("[Whiteboard] DrawLineResponseData error, the line not defined the color or width info. id = {0}, seq = {1}", data.id, data.seq));
            }
        }

        /// <summary>
        /// Clears strokes but keeps the attribute cache, so a line already in progress can keep
        /// drawing after the reset. Clearing the flag lets echoed own lines draw again until the
        /// next local send.
        /// </summary>
        public void Reset(int width, int height)
        {
            mIgnoreSelfLineFromServer = false;
            // clear 
            mInkCanvas.Strokes.Clear();

            SetResolution(width, height);
        }

        #region Inital Screen
        private void WhiteboardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: InitializeToolbar places itself below the stop-share bar, and this
            // window is then placed below the toolbar.
            InitializeStopShareToolbar();
            InitializeToolbar();

            // Leaves a 10-unit gap below the toolbar and centers this window horizontally on the
            // primary screen.
            this.Top = mToolbar.Top + mToolbar.Height + 10;
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;

            mInkCanvas.Cursor = Cursors.Pen;
            mInkCanvas.UseCustomCursor = true;

            // Preview events fire before InkCanvas handles the input, so points are captured while
            // the stroke is still being drawn.
            mInkCanvas.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(inkCanvas_PreviewMouseLeftButtonDown);
            mInkCanvas.PreviewMouseMove += new MouseEventHandler(inkCanvas_PreviewMouseMove);
            mInkCanvas.StrokeCollected += new InkCanvasStrokeCollectedEventHandler(inkCanvas_StrokeCollected);
            mInkCanvas.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(inkCanvas_PreviewMouseLeftButtonUp);
        }

        /// <summary>
        /// Creates the owned stop-share bar at the top of the primary screen, centered
        /// horizontally; it must exist before InkCanvas placement code reads its Height.
        /// </summary>
        private void InitializeStopShareToolbar()
        {
            mStopShareToolbar = new StopShareToolbar();
            // Stopping the share goes through the same confirmation as the close button.
            mStopShareToolbar.ShareStoped += new EventHandler(mStopShareToolbar_ShareStoped);
            this.mStopShareToolbar.Owner = this;
            this.mStopShareToolbar.ShowInTaskbar = false;

            this.mStopShareToolbar.WindowStartupLocation = WindowStartupLocation.Manual;
            mStopShareToolbar.Top = 0;
            mStopShareToolbar.Left = SystemParameters.PrimaryScreenWidth / 2 - mStopShareToolbar.Width / 2;
            this.mStopShareToolbar.Show();
        }

        private void InitializeToolbar()
        {
            mToolbar = new WhiteboardToolbar();
            mToolbar.ButtonClicked += new EventHandler<ButtonClickEventArgs>(mToolbar_ButtonClicked);
            mToolbar.ColorChanged += new EventHandler<ColorEventArgs>(mToolbar_ColorChanged);
            this.mToolbar.Owner = this;
            this.mToolbar.ShowInTaskbar = false;

            this.mToolbar.WindowStartupLocation = WindowStartupLocation.Manual;
            // Placed 10 units below the stop-share bar, so that bar has to be created first.
            this.mToolbar.Top = mStopShareToolbar.Height + 10;
            this.mToolbar.Left = SystemParameters.PrimaryScreenWidth / 2 - mToolbar.Width / 2;
            this.mToolbar.Show();
        }

        private void mStopShareToolbar_ShareStoped(object sender, EventArgs e)
        {
            this.BtnMainClose_Click(this, new RoutedEventArgs());
        }

        /// <summary>
        /// handle the color changed event from the toolbar
        /// </summary>
        private void mToolbar_ColorChanged(object sender, ColorEventArgs e)
        {
            // The new color is read from the toolbar's CurrentColor, not from the event args.
            this.SetColorForInkCanvas();
        }

        /// <summary>
        /// handle the button click event from the toolbar
        /// </summary>
        private void mToolbar_ButtonClicked(object sender, ButtonClickEventArgs e)
        {
            // Clear only asks the server after confirmation; in this window the canvas itself is
            // cleared by onWhiteboardAllLinesCleared.
            if(e.CommandType == CommandType.Clear)
            {
                clearButton_Click(this, null);
            }
            else if (e.CommandType == CommandType.Eraser)
            {
                // The custom cursor is turned off so InkCanvas shows its own eraser cursor shaped
                // by EraserShape.
                this.mInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                //the shape of eraser should be round
                this.mInkCanvas.UseCustomCursor = false;
                EllipseStylusShape shape = new EllipseStylusShape(ERASER_WIDTH, ERASER_WIDTH,0);
                this.mInkCanvas.EraserShape = shape;
                // The default width is set to the eraser size because startDrawing sends this
                // width to peers.
                this.mInkCanvas.DefaultDrawingAttributes.Width = ERASER_WIDTH;
                this.mInkCanvas.DefaultDrawingAttributes.Height = ERASER_WIDTH;
            }
            else
            {
                // Any command other than Clear or Eraser returns to ink mode; a command type other
                // than Pencil or Highlighter keeps the previous width.
                this.mInkCanvas.DefaultDrawingAttributes.FitToCurve = true;
                if(e.CommandType == CommandType.Pencil)
                {
                    this.mInkCanvas.DefaultDrawingAttributes.Width = PENCIL_WIDTH;
                    this.mInkCanvas.DefaultDrawingAttributes.Height = PENCIL_WIDTH;
                }
                else if(e.CommandType == CommandType.Highlighter)
                {
                    this.mInkCanvas.DefaultDrawingAttributes.Width = HIGHLIGHTER_WIDTH;
                    this.mInkCanvas.DefaultDrawingAttributes.Height = HIGHLIGHTER_WIDTH;
                }

                this.SetColorForInkCanvas();
                this.mInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                this.mInkCanvas.Cursor = Cursors.Pen;
                this.mInkCanvas.UseCustomCursor = true;
            }
        }
        #endregion

        #region drawing process
        /// <summary>
        /// Fires when a local ink stroke is finished; it sends the stroke's tail as the closing
        /// chunk and resets per-stroke state.
        /// </summary>
        private void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Strokes tagged with the line property came from the server and are skipped; only
            // untagged strokes made in Ink mode are sent.
            if (!e.Stroke.ContainsPropertyData(mlinePropertyid))
            {
                if (this.mInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                {
                    List<Point> pointList = new List<Point>();
                    StylusPointCollection collection = e.Stroke.StylusPoints;

                    // 划线封顶逻辑，view端不截断，每次只发送四个点
                    for (int i = collection.Count - 1; i > 0; i--)
                    {
                        Point point = ConvertToRatioPoint(new Point(collection[i].X, collection[i].Y));
                        if(pointList.Count == 0)
                        {
                            pointList.Add(point);
                        }
                        else if(IsDistanceMatched(point, pointList[pointList.Count - 1]))
                        {
                            pointList.Add(point);
                        }

                        if (pointList.Count >= 4)
                        {
                            break;
                        }
                    }

                    // The true flag closes the line on the service side.
                    NemoServiceFactory.getNemoService().continueDrawing(pointList, true);

                    // Resetting makes the next stroke begin with startDrawing and its color and
                    // width.
                    mIsFirstAlreadySend = false;
                    mIgnoreSelfLineFromServer = true;
                }
            }
        }

        /// <summary>
        /// A press starts a new stroke: the buffer is emptied and seeded with the press point in
        /// relative coordinates.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                mDrawingPointList.Clear();
                Point point = e.GetPosition(mInkCanvas);
                Point ratioPoint = ConvertToRatioPoint(point);
                mDrawingPointList.Add(ratioPoint);
            }

            Console.WriteLine(e.ToString());
        }

        private void inkCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only drags with the left button pressed in Ink or EraseByPoint mode produce points;
            // other editing modes send nothing.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.mInkCanvas.EditingMode == InkCanvasEditingMode.Ink ||
                    this.mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
                {
                    Point point = e.GetPosition(mInkCanvas);
                    Point ratioPoint = ConvertToRatioPoint(point);

                    // A point is kept if it is the first one or lies more than 3 relative units
                    // from the last kept point on either axis.
                    if (mDrawingPointList.Count == 0)
                    {
                        mDrawingPointList.Add(ratioPoint);
                    }
                    else if (IsDistanceMatched(ratioPoint, mDrawingPointList[mDrawingPointList.Count - 1]))
                    {
                        mDrawingPointList.Add(ratioPoint);
                    }
                    
                    //总的点估计每 3个距离以上的点进行缓存后就发送，每次发送缓存的点，send后清空缓存
                    if (mDrawingPointList.Count >= 4)
                    {
                        List<Point> pointList = new List<Point>();
                        pointList.AddRange(mDrawingPointList);
                        // The buffer is copied before clearing so each point is sent exactly once.
                        mDrawingPointList.Clear();

                        if (!this.mIsFirstAlreadySend)
                        {
                            string defineColorStr = string.Empty;
                            // The ink color is looked up in the dictionary; a color not found
                            // there gives an empty string.
                            if (this.mInkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                            {
                                defineColorStr = this.ConvertToRGBAColorString(this.mInkCanvas.DefaultDrawingAttributes.Color);
                            }
                            else if (this.mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
                            {
                                // The eraser sends the White wire string, which receivers treat as
                                // an erase path.
                                defineColorStr = this.mColorDictionary[WhiteboardColorType.White].RgbaStr;
                            }

                            // The width is truncated to int; it is the pencil, highlighter or
                            // eraser width set by the toolbar handler.
                            NemoServiceFactory.getNemoService().startDrawing(defineColorStr, (int)mInkCanvas.DefaultDrawingAttributes.Width, pointList);  //首次发送，开始划线
                            this.mIsFirstAlreadySend = true;
                        }
                        else
                        {
                            NemoServiceFactory.getNemoService().continueDrawing(pointList, false);   //首次后发送，后续划线
                        }
                        // From now on, server lines carrying this client's id are ignored.
                        this.mIgnoreSelfLineFromServer = true;
                    }
                }
            }
        }

        /// <summary>
        /// Erase gestures produce no collected stroke, so the end of an erase line is sent here
        /// instead of in inkCanvas_StrokeCollected.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.mInkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                List<Point> pointList = new List<Point>();
                pointList.AddRange(mDrawingPointList);
                // The release point is appended so the remote erase path ends where the button was
                // let go.
                Point currentPoint = this.ConvertToRatioPoint(e.GetPosition(this.mInkCanvas));
                pointList.Add(currentPoint);
                NemoServiceFactory.getNemoService().continueDrawing(pointList, true);
                mDrawingPointList.Clear();

                mIsFirstAlreadySend = false;
            }
        }
        #endregion

        #region handle line from server
        /// <summary>
        /// Converts the relative points to canvas coordinates and erases along that path with a
        /// round shape of the given width, then rebuilds the stroke collection from the pieces that
        /// are left.
        /// </summary>
        private void EraseLineByPointsFromServer(WhiteboardPoint[] points, double eraserWidth)
        {
            List<Point> pointList = new List<Point>();
            foreach (WhiteboardPoint curPoint in points)
            {
                Point point = ConvertToCanvasPoint(new Point(curPoint.x, curPoint.y));
                pointList.Add(point);
            }

            StrokeCollection oldStrokes = new StrokeCollection();
            StrokeCollection newStrokes = new StrokeCollection();

            EllipseStylusShape shape = new EllipseStylusShape(eraserWidth, eraserWidth, 0);
            foreach (Stroke st in this.mInkCanvas.Strokes)
            {
                // GetEraseResult returns the parts of the stroke outside the erased path; it is
                // empty when the whole stroke is covered.
                newStrokes = st.GetEraseResult(pointList, shape);
                if (newStrokes.Count > 0)
                {
                    oldStrokes.Add(newStrokes);
                }
            }

            // The whole collection is replaced, so strokes erased completely disappear.
            this.mInkCanvas.Strokes = oldStrokes;
        }

        /// <summary>
        /// Appends points to the stroke already tagged with lineId so a remote line grows chunk by
        /// chunk, or starts a new tagged stroke with the cached attributes.
        /// </summary>
        private void DrawLineByPointsFromServer(WhiteboardPoint[] points, string lineId)
        {
            StylusPointCollection pointCollection = new StylusPointCollection();
            foreach (WhiteboardPoint curPoint in points)
            {
                Point ratioPoint = ConvertToCanvasPoint(new Point(curPoint.x, curPoint.y));
                pointCollection.Add(new StylusPoint(ratioPoint.X, ratioPoint.Y));
            }

            bool isContainsStrok = false;
            foreach (Stroke stroke in mInkCanvas.Strokes)
            {
                if (stroke.ContainsPropertyData(mlinePropertyid))
                {
                    object lineObj = stroke.GetPropertyData(mlinePropertyid);
                    if (lineObj != null)
                    {
                        // Tags are compared case-insensitively, the same way CurrentUid is
                        // compared with sender ids.
                        if (lineObj.ToString().Equals(lineId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            stroke.StylusPoints.Add(pointCollection);
                            isContainsStrok = true;
                            break;
                        }
                    }
                }
            }

            if (!isContainsStrok)
            {
                // The caller has already checked that the key exists; the cached DrawingAttributes
                // object is shared with the stroke instead of copied.
                DrawingAttributes drawingAttributes = this.mlineDrawingAttributeDict[lineId];
                Stroke newStroke = new Stroke(pointCollection, drawingAttributes);
                newStroke.AddPropertyData(mlinePropertyid, lineId);
                mInkCanvas.Strokes.Add(newStroke);
            }
        }
        #endregion

        #region event handle
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException if the toolbar reports a color that
        /// has no entry.
        /// </summary>
        private void SetColorForInkCanvas()
        {
            this.mInkCanvas.DefaultDrawingAttributes.Color = this.mColorDictionary[this.mToolbar.CurrentColor].Color;
        }

        private void WhiteboardWindow_Closing(object sender, CancelEventArgs e)
        {
            // The close is never cancelled here; the service is only told to stop the whiteboard.
            StopSending();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // After the window has closed, the application state resumes the parent window and
            // releases its reference to this whiteboard.
            AppUIState.getIntance().ParentWindowResume();
            AppUIState.getIntance().CloseWhiteboardWindow();
        }
        #endregion

        #region public help
        private void StopSending()
        {
            // A call index of -1 means there is no active call, so nothing is sent and only a log
            // line is written.
            if (-1 != AppUIState.getIntance().CallIndex)
            {
                NemoServiceFactory.getNemoService().stopWhiteboard(AppUIState.getIntance().CallIndex);
            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }
        }

        private string GetLineId(string uid, int lineSeq)
        {
            return string.Format("{0}&seq={1}", uid, lineSeq);
        }

        /// <summary>
        /// Always builds a fresh attribute object with FitToCurve on, so a redefinition replaces
        /// the cached one; strokes already created keep the object they were given.
        /// </summary>
        private void UpdateLineDrawingAttributeDict(string lineId, string definedColorStr, int definedWidth)
        {
            DrawingAttributes attr = new DrawingAttributes();
            attr.Color = this.ConvertToColor(definedColorStr);
            attr.Width = definedWidth;
            attr.Height = definedWidth;
            attr.FitToCurve = true;

            if(this.mlineDrawingAttributeDict.ContainsKey(lineId))
            {
                this.mlineDrawingAttributeDict[lineId] = attr;
            }
            else
            {
                this.mlineDrawingAttributeDict.Add(lineId, attr);
            }
        }

        /// <summary>
        /// Stores the server resolution and resizes one canvas side so the canvas matches the
        /// server's aspect ratio.
        /// </summary>
        private void SetResolution(int width, int height)
        {
            mWidthFromServer = width;
            mHeightFromServer = height;

            // 解决宽高比不对的问题
            double gap = mInkCanvas.Width * height - mInkCanvas.Height * width;
            if (gap > 1)
            {
                // set width
                mInkCanvas.Width = mInkCanvas.Height * width / height;
            }
            else if (gap < -1)
            {
                // set height
                mInkCanvas.Height = mInkCanvas.Width * height / width;
            }
        }
        #endregion

        #region properties
        private string CurrentUid
        {
            // Compared case-insensitively with data.id to recognize this client's own lines coming
            // back from the server.
            get { return string.Format("{0}@DESK", AppUIState.getIntance().UserProfile.id); }
        }
        #endregion

        #region button event
        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            string title = GetStringFromResource("WHITE_BOARD_CLEAR_TITLE");
            string prompt = GetStringFromResource("WHITE_BOARD_CLEAR_PROMPT");
            // The service is called only on OK; any other result leaves the whiteboard as it is.
            MessageBoxResult result = CustomMessageBox.Show(title, prompt);
            if (result == MessageBoxResult.OK)
            {
                NemoServiceFactory.getNemoService().clearWhiteboard();
            }
        }

        private string GetStringFromResource(string stringId)
        {
            // FindResource throws if the key is not defined in the application resources.
            return System.Windows.Application.Current.FindResource(stringId).ToString();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging works only while the left button is held, as DragMove requires.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            SwitchWindowState();
        }

        /// <summary>
        /// Maximized and Minimized both restore to Normal; Normal goes to Maximized.
        /// </summary>
        private void SwitchWindowState()
        {
            switch (this.WindowState)
            {
                case System.Windows.WindowState.Normal:
                    {
                        switch2MaxState();
                    }
                    break;
                case System.Windows.WindowState.Maximized:
                    {
                        switch2NormalState();
                    }
                    break;
                case System.Windows.WindowState.Minimized:
                    {
                        switch2NormalState();
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets Normal before Maximized, then swaps the max button's three images to their restore
        /// versions.
        /// </summary>
        private void switch2MaxState()
        {
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowState = System.Windows.WindowState.Maximized;
            changeButtonImageSource(this.BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            changeButtonImageSource(this.BtnMainMax, "imageMaxOver", "imgRestoreOver");
            changeButtonImageSource(this.BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }

        /// <summary>
        /// Puts the three maximize images back on the max button.
        /// </summary>
        private void switch2NormalState()
        {
            this.WindowState = System.Windows.WindowState.Normal;
            changeButtonImageSource(this.BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            changeButtonImageSource(this.BtnMainMax, "imageMaxOver", "imgMaxOver");
            changeButtonImageSource(this.BtnMainMax, "imageMaxClick", "imgMaxClick");
        }

        private void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            // The image is looked up by name in the button's template; if it is missing, the
            // source is not changed and no error is raised.
            Image image = button.Template.FindName(imageName, button) as Image;
            if (image != null)
            {
                image.Source = (BitmapImage)System.Windows.Application.Current.FindResource(sourceName);
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            string title = GetStringFromResource("WHITE_BOARD_CLOSE_TITLE");
            string prompt = GetStringFromResource("WHITE_BOARD_CLOSE_PROMPT");
            MessageBoxResult result = CustomMessageBox.Show(title, prompt);
            if (result == MessageBoxResult.OK)
            {
                this.Close();
            }
        }
        #endregion

        #region convert help

        /// <summary>
        /// Returns true when either axis differs by more than 3. For example, (10,10) against
        /// (12,14) gives gapY = -4, so true; against (12,12) the result is false.
        /// </summary>
        private bool IsDistanceMatched(Point srcPoint, Point targetPoint)
        {
            bool isMatched = false;

            double gapX = srcPoint.X - targetPoint.X;
            double gapY = srcPoint.Y - targetPoint.Y;

            if (gapX < -3 || gapX > 3 || gapY < -3 || gapY > 3)
            {
                isMatched = true;
            }

            return isMatched;
        }

        private string ConvertToRGBAColorString(System.Windows.Media.Color color)
        {
            string resultstr = "";
            // A linear search that stops at the first entry with an equal Color; a color not in
            // the dictionary gives an empty string.
            foreach (var item in mColorDictionary)
            {
                if (item.Value.Color == color)
                {
                    resultstr = item.Value.RgbaStr;
                    break;
                }
            }

            return resultstr;
        }

        private System.Windows.Media.Color ConvertToColor(string rgbaStr)
        {
            System.Windows.Media.Color color = new System.Windows.Media.Color();
            bool isConverted = false;

            // Any string made only of '#' and zeros is matched to the entry whose string is "#0",
            // which the dictionary pairs with White; every other string is looked up unchanged.
            string tempstr = rgbaStr.Replace("0", "");
            if (tempstr.Equals("#"))
            {
                tempstr = "#0"; //白色
            }
            else
            {
                tempstr = rgbaStr;
            }

            foreach (var item in mColorDictionary)
            {
                if (item.Value.RgbaStr == tempstr)
                {
                    color = item.Value.Color;
                    isConverted = true;
                    break;
                }
            }

            if (!isConverted)
            {
                // Strings not in the dictionary are parsed with
                // System.Drawing.ColorTranslator.FromHtml, which throws on text it cannot parse.
                System.Drawing.Color drawColor = System.Drawing.ColorTranslator.FromHtml(rgbaStr);
                color = Color.FromArgb(drawColor.B, drawColor.A, drawColor.R, drawColor.G);
            }

            return color;
        }

        /// <summary>
        /// 按画布宽高换算为相对坐标，以适应不一样的宽高比
        /// </summary>
        private System.Windows.Point ConvertToRatioPoint(Point point)
        {
            // Scales a canvas point to a 0–1000 range on each axis. For example, (400,300) on an
            // 800x600 canvas becomes (500,500), so peers with different canvas sizes agree on
            // positions.
            return new Point(point.X * 1000/ this.mInkCanvas.Width, point.Y * 1000 / this.mInkCanvas.Height);
        }

        private System.Windows.Point ConvertToCanvasPoint(Point point)
        {
            // This is the inverse of ConvertToRatioPoint; for example, (500,500) on a 1000x562.5
            // canvas becomes (500,281.25).
            return new Point(point.X * this.mInkCanvas.Width / 1000, point.Y * this.mInkCanvas.Height / 1000);
        }

        private double ConvertToCanvasValue(double width)
        {
            // Only the canvas width is used, so this conversion applies to stroke widths, not to
            // vertical distances.
            return width * this.mInkCanvas.Width / 1000;
        }
        #endregion
    }
}

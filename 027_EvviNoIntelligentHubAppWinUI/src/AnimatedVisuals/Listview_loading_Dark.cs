/*
 * Builds a Composition visual tree with six stacked rows of dark-gray placeholder shapes over a
 * near-black background, and fades each row's opacity down to half and back up, with the rows
 * staggered in time. The outer source type reports the 89-frame, 60 fps timing and creates a new
 * inner animated visual on each call. The inner type builds its whole tree in its constructor
 * through Root(). Each row's opacity animation is paused and bound to the root visual's "Progress"
 * scalar, so whoever holds RootVisual drives playback by writing that one property. Build order
 * matters: the first row creates and caches the brush, geometries, clip, easing functions and
 * progress expression, and the later rows read them back from fields.
 */
#pragma warning disable

namespace AnimatedVisuals
{
    /// <summary>
    /// Source object that callers ask for a new animated visual. It also describes the animation's
    /// timing in frames and seconds.
    /// </summary>
    public sealed class Listview_loading_Dark : global::Microsoft.UI.Xaml.Controls.IAnimatedVisualSource
    {
        /// <summary>
        /// 89 / 60 × 10,000,000 = 14,833,333.3 ticks, truncated to whole ticks, which is about
        /// 1.483 seconds.
        /// </summary>
        internal const long c_durationTicks = 14833333L; // 89f / 60 * TimeSpan.TicksPerSecond

        public global::Microsoft.UI.Xaml.Controls.IAnimatedVisual TryCreateAnimatedVisual(global::Microsoft.UI.Composition.Compositor compositor)
        {
            object ignored;
            // Forwards to the two-argument overload and drops the diagnostics value.
            return TryCreateAnimatedVisual(compositor, out ignored);
        }

        public global::Microsoft.UI.Xaml.Controls.IAnimatedVisual TryCreateAnimatedVisual(global::Microsoft.UI.Composition.Compositor compositor, out object diagnostics)
        {
            // Diagnostics are set to null on every path, so callers get nothing from that out
            // parameter.
            diagnostics = null;
            // Returns a new instance on each call, so two callers never share a tree. All
            // composition objects are created eagerly by the constructor.
            return new Listview_loading_Dark_AnimatedVisual(compositor);
        }

        /// <summary>
        /// Matches the 89 used as the denominator of every keyframe position in the inner type.
        /// Changing one without the others would shift the timing of the key points.
        /// </summary>
        public double FrameCount => 89.0;

        public double Framerate => 60.0;

        public global::System.TimeSpan Duration => global::System.TimeSpan.FromTicks(c_durationTicks);

        public double FrameToProgress(double frameNumber)
        {
            // Maps a frame to normalized progress with no clamping. For example, frame 44.5 gives
            // 0.5, frame 89 gives 1.0, and frame 178 gives 2.0.
            return frameNumber / 89.0;
        }

        /// <summary>
        /// Each read builds a new, empty dictionary, so the animation exposes no named markers.
        /// </summary>
        public global::System.Collections.Generic.IReadOnlyDictionary<string, double> Markers => new global::System.Collections.Generic.Dictionary<string, double>{};

        public void SetColorProperty(string propertyName, global::Windows.UI.Color value)
        {
        }

        public void SetScalarProperty(string propertyName, double value)
        {
        }

        /// <summary>
        /// Owns the composition tree for one playback. Its fields cache objects that are created
        /// once and then shared by several rows.
        /// </summary>
        sealed class Listview_loading_Dark_AnimatedVisual : global::Microsoft.UI.Xaml.Controls.IAnimatedVisual, global::System.IDisposable
        {
            const long c_durationTicks = 14833333L; // 89f / 60 * TimeSpan.TicksPerSecond

            /// <summary>
            /// Compositor that creates every brush, geometry, visual and animation in this tree.
            /// </summary>
            readonly global::Microsoft.UI.Composition.Compositor _c;
            readonly global::Microsoft.UI.Composition.ExpressionAnimation _reusableExpressionAnimation;

            /// <summary>
            /// Set by SpriteShape_00 through ColorBrush_AlmostGraySmoke_FF404041. All 23 later
            /// sprite shapes read this field instead of creating their own brush.
            /// </summary>
            global::Microsoft.UI.Composition.CompositionColorBrush _colorBrush_AlmostGraySmoke_FF404041;
            /// <summary>
            /// Each of the four path geometries is created once by the first row and reused by the
            /// matching shape in every other row.
            /// </summary>
            global::Microsoft.UI.Composition.CompositionPathGeometry _pathGeometry_0;
            global::Microsoft.UI.Composition.CompositionPathGeometry _pathGeometry_1;
            global::Microsoft.UI.Composition.CompositionPathGeometry _pathGeometry_2;
            global::Microsoft.UI.Composition.CompositionPathGeometry _pathGeometry_3;
            /// <summary>
            /// Root container, assigned first in Root(). RootProgress needs this field already set
            /// so the expression can reference it.
            /// </summary>
            global::Microsoft.UI.Composition.ContainerVisual _root;
            /// <summary>
            /// Created while building the first row's opacity animation and reused by all twelve
            /// cubic easing keyframes in the tree.
            /// </summary>
            global::Microsoft.UI.Composition.CubicBezierEasingFunction _cubicBezierEasingFunction_0;
            /// <summary>
            /// Expression that reads the root's Progress scalar. One instance drives the
            /// controllers of all six opacity animations.
            /// </summary>
            global::Microsoft.UI.Composition.ExpressionAnimation _rootProgress;
            /// <summary>
            /// One clip object shared by all six row containers. It is created inside
            /// ContainerVisual_0, so that row must be built first.
            /// </summary>
            global::Microsoft.UI.Composition.InsetClip _insetClip_0;
            /// <summary>
            /// Both step easing functions are created by OpacityScalarAnimation_1_to_1_0 and read
            /// back from these fields by rows 1 to 5.
            /// </summary>
            global::Microsoft.UI.Composition.StepEasingFunction _holdThenStepEasingFunction;
            global::Microsoft.UI.Composition.StepEasingFunction _stepThenHoldEasingFunction;

            /// <summary>
            /// Starts an animation on a property, then takes over its time source. The animation
            /// stops running on the clock, and its position follows whatever the progress
            /// expression evaluates to.
            /// </summary>
            static void StartProgressBoundAnimation(global::Microsoft.UI.Composition.CompositionObject target, string animatedPropertyName, global::Microsoft.UI.Composition.CompositionAnimation animation, global::Microsoft.UI.Composition.ExpressionAnimation controllerProgressExpression)
            {
                target.StartAnimation(animatedPropertyName, animation);
                var controller = target.TryGetAnimationController(animatedPropertyName);
                // Pauses the controller so the animation does not advance on its own. From this
                // point only the bound Progress value moves it.
                controller.Pause();
                // Binds the controller's own Progress to the expression. When the root's Progress
                // changes, this animation seeks to the matching normalized position.
                controller.StartAnimation("Progress", controllerProgressExpression);
            }

            /// <summary>
            /// Creates a scalar keyframe animation and gives it its first keyframe. Callers insert
            /// the remaining keyframes.
            /// </summary>
            global::Microsoft.UI.Composition.ScalarKeyFrameAnimation CreateScalarKeyFrameAnimation(float initialProgress, float initialValue, global::Microsoft.UI.Composition.CompositionEasingFunction initialEasingFunction)
            {
                var result = _c.CreateScalarKeyFrameAnimation();
                // Uses the full animation length, so keyframe positions such as 15/89 line up with
                // the controller progress supplied by the root.
                result.Duration = global::System.TimeSpan.FromTicks(14833333L);
                result.InsertKeyFrame(initialProgress, initialValue, initialEasingFunction);
                return result;
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape CreateSpriteShape(global::Microsoft.UI.Composition.CompositionGeometry geometry, global::System.Numerics.Matrix3x2 transformMatrix, global::Microsoft.UI.Composition.CompositionBrush fillBrush)
            {
                var result = _c.CreateSpriteShape(geometry);
                result.TransformMatrix = transformMatrix;
                result.FillBrush = fillBrush;
                return result;
            }

            /// <summary>
            /// Traces a 48 × 48 square centred on the origin with rounded corners. The straight
            /// edges stop at ±16 instead of ±24, so each corner curve spans 8 units.
            /// </summary>
            global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_0()
            {
                var _builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null);
                // Winding fill. This shape has one closed figure that does not cross itself, so it
                // fills the same area under either fill rule.
                _builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                _builder.BeginFigure(new global::System.Numerics.Vector2(16f, -24f));
                _builder.AddLine(new global::System.Numerics.Vector2(-16f, -24f));
                _builder.AddCubicBezier(new global::System.Numerics.Vector2(-20.418f, -24f), new global::System.Numerics.Vector2(-24f, -20.418f), new global::System.Numerics.Vector2(-24f, -16f));
                _builder.AddLine(new global::System.Numerics.Vector2(-24f, 16f));
                _builder.AddCubicBezier(new global::System.Numerics.Vector2(-24f, 20.418f), new global::System.Numerics.Vector2(-20.418f, 24f), new global::System.Numerics.Vector2(-16f, 24f));
                _builder.AddLine(new global::System.Numerics.Vector2(16f, 24f));
                _builder.AddCubicBezier(new global::System.Numerics.Vector2(20.418f, 24f), new global::System.Numerics.Vector2(24f, 20.418f), new global::System.Numerics.Vector2(24f, 16f));
                _builder.AddLine(new global::System.Numerics.Vector2(24f, -16f));
                _builder.AddCubicBezier(new global::System.Numerics.Vector2(24f, -20.418f), new global::System.Numerics.Vector2(20.418f, -24f), new global::System.Numerics.Vector2(16f, -24f));
                _builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var _result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(_builder);
                // The builder is disposed once the path has been created from it. Only the
                // finished geometry leaves the method.
                _builder.Dispose();
                return _result;
            }

            /// <summary>
            /// Plain 100 × 20 rectangle centred on the origin, running from x −50 to 50 and y −10
            /// to 10.
            /// </summary>
            global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_1()
            {
                var _builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null);
                _builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                _builder.BeginFigure(new global::System.Numerics.Vector2(50f, -10f));
                _builder.AddLine(new global::System.Numerics.Vector2(-50f, -10f));
                _builder.AddLine(new global::System.Numerics.Vector2(-50f, 10f));
                _builder.AddLine(new global::System.Numerics.Vector2(50f, 10f));
                _builder.AddLine(new global::System.Numerics.Vector2(50f, -10f));
                _builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var _result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(_builder);
                _builder.Dispose();
                return _result;
            }

            /// <summary>
            /// Plain 83 × 16 rectangle centred on the origin, running from x −41.5 to 41.5 and y −8
            /// to 8.
            /// </summary>
            global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_2()
            {
                var _builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null);
                _builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                _builder.BeginFigure(new global::System.Numerics.Vector2(41.5f, -8f));
                _builder.AddLine(new global::System.Numerics.Vector2(-41.5f, -8f));
                _builder.AddLine(new global::System.Numerics.Vector2(-41.5f, 8f));
                _builder.AddLine(new global::System.Numerics.Vector2(41.5f, 8f));
                _builder.AddLine(new global::System.Numerics.Vector2(41.5f, -8f));
                _builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var _result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(_builder);
                _builder.Dispose();
                return _result;
            }

            /// <summary>
            /// Traces a 24 × 24 square centred on the origin with rounded corners. The straight
            /// edges stop at ±4, so each corner curve spans 8 units.
            /// </summary>
            global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry Geometry_3()
            {
                var _builder = new global::Microsoft.Graphics.Canvas.Geometry.CanvasPathBuilder(null);
                _builder.SetFilledRegionDetermination(global::Microsoft.Graphics.Canvas.Geometry.CanvasFilledRegionDetermination.Winding);
                _builder.BeginFigure(new global::System.Numerics.Vector2(4f, -12f));
                _builder.AddLine(new global::System.Numerics.Vector2(-4f, -12f));
                _builder.AddCubicBezier(new global::System.Numerics.Vector2(-8.418f, -12f), new global::System.Numerics.Vector2(-12f, -8.418f), new global::System.Numerics.Vector2(-12f, -4f));
                _builder.AddLine(new global::System.Numerics.Vector2(-12f, 4f));
                _builder.AddCubicBezier(new global::System.Numerics.Vector2(-12f, 8.418f), new global::System.Numerics.Vector2(-8.418f, 12f), new global::System.Numerics.Vector2(-4f, 12f));
                _builder.AddLine(new global::System.Numerics.Vector2(4f, 12f));
                _builder.AddCubicBezier(new global::System.Numerics.Vector2(8.418f, 12f), new global::System.Numerics.Vector2(12f, 8.418f), new global::System.Numerics.Vector2(12f, 4f));
                _builder.AddLine(new global::System.Numerics.Vector2(12f, -4f));
                _builder.AddCubicBezier(new global::System.Numerics.Vector2(12f, -8.418f), new global::System.Numerics.Vector2(8.418f, -12f), new global::System.Numerics.Vector2(4f, -12f));
                _builder.EndFigure(global::Microsoft.Graphics.Canvas.Geometry.CanvasFigureLoop.Closed);
                var _result = global::Microsoft.Graphics.Canvas.Geometry.CanvasGeometry.CreatePath(_builder);
                _builder.Dispose();
                return _result;
            }

            global::Microsoft.UI.Composition.CompositionColorBrush ColorBrush_AlmostGraySmoke_FF404041()
            {
                // Creates the opaque shape fill and stores it in the shared field as it returns
                // it. It must run before any shape that reads
                // _colorBrush_AlmostGraySmoke_FF404041.
                return _colorBrush_AlmostGraySmoke_FF404041 = _c.CreateColorBrush(global::Windows.UI.Color.FromArgb(255, 64, 64, 65));
            }

            global::Microsoft.UI.Composition.CompositionColorBrush ColorBrush_DarkGray()
            {
                // Creates an opaque, nearly black fill that is not cached. Only the background
                // sprite uses it.
                return _c.CreateColorBrush(global::Windows.UI.Color.FromArgb(255, 20, 20, 20));
            }

            global::Microsoft.UI.Composition.CompositionPathGeometry PathGeometry_0()
            {
                // Wraps the Win2D geometry in a composition path and stores the result for reuse
                // by the later rows.
                return _pathGeometry_0 = _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_0()));
            }

            global::Microsoft.UI.Composition.CompositionPathGeometry PathGeometry_1()
            {
                return _pathGeometry_1 = _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_1()));
            }

            global::Microsoft.UI.Composition.CompositionPathGeometry PathGeometry_2()
            {
                return _pathGeometry_2 = _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_2()));
            }

            global::Microsoft.UI.Composition.CompositionPathGeometry PathGeometry_3()
            {
                return _pathGeometry_3 = _c.CreatePathGeometry(new global::Microsoft.UI.Composition.CompositionPath(Geometry_3()));
            }

            /// <summary>
            /// First shape of the first row. It creates the shared geometry and brush as side
            /// effects, so ShapeVisual_0 must add it before the shapes that read those fields.
            /// </summary>
            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_00()
            {
                var geometry = PathGeometry_0();

                // Scale 3 with its centre moved to (123, 120). The 48-unit square becomes 144
                // units wide, covering x 51–195 and y 48–192 inside the 240-unit-tall row.
                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 123f, 120f), ColorBrush_AlmostGraySmoke_FF404041());
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_01()
            {
                var geometry = PathGeometry_1();

                // Reads the brush field that SpriteShape_00 filled. The 100 × 20 rectangle scaled
                // by 3 is 300 × 60 and covers x 243–543, y 60–120.
                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 393f, 90f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_02()
            {
                var geometry = PathGeometry_2();

                // The 83 × 16 rectangle scaled by 3 is 249 × 48 and covers x 243–492, y 144–192.
                // It sits left-aligned under the wider bar above it.
                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 367.5f, 168f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_03()
            {
                var geometry = PathGeometry_3();

                // The 24-unit rounded square scaled by 3 is 72 units wide and covers x 951–1023, y
                // 63–135, near the right edge of the 1074-wide row.
                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 987f, 99f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            /// <summary>
            /// SpriteShape_04 through SpriteShape_23 repeat the four placements above in the same
            /// order, reading the cached geometry and brush. Every row therefore draws the same
            /// layout, and rows differ only by their container's offset and opacity timing.
            /// </summary>
            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_04()
            {
                var geometry = _pathGeometry_0;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 123f, 120f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_05()
            {
                var geometry = _pathGeometry_1;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 393f, 90f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_06()
            {
                var geometry = _pathGeometry_2;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 367.5f, 168f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_07()
            {
                var geometry = _pathGeometry_3;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 987f, 99f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            /// <summary>
            /// Repeats SpriteShape_00's geometry and placement for the third row. The geometry and
            /// brush fields are already filled by this point.
            /// </summary>
            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_08()
            {
                var geometry = _pathGeometry_0;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 123f, 120f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_09()
            {
                var geometry = _pathGeometry_1;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 393f, 90f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_10()
            {
                var geometry = _pathGeometry_2;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 367.5f, 168f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_11()
            {
                var geometry = _pathGeometry_3;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 987f, 99f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_12()
            {
                var geometry = _pathGeometry_0;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 123f, 120f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_13()
            {
                var geometry = _pathGeometry_1;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 393f, 90f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_14()
            {
                var geometry = _pathGeometry_2;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 367.5f, 168f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_15()
            {
                var geometry = _pathGeometry_3;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 987f, 99f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            /// <summary>
            /// Repeats SpriteShape_00's geometry and placement for the fifth row.
            /// </summary>
            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_16()
            {
                var geometry = _pathGeometry_0;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 123f, 120f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_17()
            {
                var geometry = _pathGeometry_1;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 393f, 90f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_18()
            {
                var geometry = _pathGeometry_2;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 367.5f, 168f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_19()
            {
                var geometry = _pathGeometry_3;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 987f, 99f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            /// <summary>
            /// Repeats SpriteShape_00's geometry and placement for the sixth and last row.
            /// </summary>
            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_20()
            {
                var geometry = _pathGeometry_0;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 123f, 120f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_21()
            {
                var geometry = _pathGeometry_1;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 393f, 90f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_22()
            {
                var geometry = _pathGeometry_2;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 367.5f, 168f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            global::Microsoft.UI.Composition.CompositionSpriteShape SpriteShape_23()
            {
                var geometry = _pathGeometry_3;

                return CreateSpriteShape(geometry, new global::System.Numerics.Matrix3x2(3f, 0f, 0f, 3f, 987f, 99f), _colorBrush_AlmostGraySmoke_FF404041);
            }

            /// <summary>
            /// Builds the first row. It also creates the shared clip and progress expression, so
            /// Root() must add it before rows 1 to 5.
            /// </summary>
            global::Microsoft.UI.Composition.ContainerVisual ContainerVisual_0()
            {
                var result = _c.CreateContainerVisual();
                // An inset clip with its default insets limits the children to the container's own
                // 1074 × 240 bounds.
                result.Clip = InsetClip_0();
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                // Identity in x and y with zero z scale, which flattens depth. The translation row
                // is all zero, so this row sits at y 0.
                result.TransformMatrix = new global::System.Numerics.Matrix4x4(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 1f);
                result.Children.InsertAtTop(ShapeVisual_0());
                // RootProgress() creates the shared expression here. It depends on _root already
                // being assigned.
                StartProgressBoundAnimation(result, "Opacity", OpacityScalarAnimation_1_to_1_0(), RootProgress());
                return result;
            }

            global::Microsoft.UI.Composition.ContainerVisual ContainerVisual_1()
            {
                var result = _c.CreateContainerVisual();
                result.Clip = _insetClip_0;
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                // The only difference from identity is a y translation of 240, which places this
                // row directly under the first.
                result.TransformMatrix = new global::System.Numerics.Matrix4x4(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 240f, 0f, 1f);
                result.Children.InsertAtTop(ShapeVisual_1());
                StartProgressBoundAnimation(result, "Opacity", OpacityScalarAnimation_1_to_1_1(), _rootProgress);
                return result;
            }

            global::Microsoft.UI.Composition.ContainerVisual ContainerVisual_2()
            {
                var result = _c.CreateContainerVisual();
                result.Clip = _insetClip_0;
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                // Shifts this row down by 480, the third 240-unit band.
                result.TransformMatrix = new global::System.Numerics.Matrix4x4(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 480f, 0f, 1f);
                result.Children.InsertAtTop(ShapeVisual_2());
                StartProgressBoundAnimation(result, "Opacity", OpacityScalarAnimation_1_to_1_2(), _rootProgress);
                return result;
            }

            global::Microsoft.UI.Composition.ContainerVisual ContainerVisual_3()
            {
                var result = _c.CreateContainerVisual();
                result.Clip = _insetClip_0;
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                result.TransformMatrix = new global::System.Numerics.Matrix4x4(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 720f, 0f, 1f);
                result.Children.InsertAtTop(ShapeVisual_3());
                StartProgressBoundAnimation(result, "Opacity", OpacityScalarAnimation_1_to_1_3(), _rootProgress);
                return result;
            }

            global::Microsoft.UI.Composition.ContainerVisual ContainerVisual_4()
            {
                var result = _c.CreateContainerVisual();
                result.Clip = _insetClip_0;
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                // Shifts this row down by 960, the fifth band.
                result.TransformMatrix = new global::System.Numerics.Matrix4x4(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 960f, 0f, 1f);
                result.Children.InsertAtTop(ShapeVisual_4());
                StartProgressBoundAnimation(result, "Opacity", OpacityScalarAnimation_1_to_1_4(), _rootProgress);
                return result;
            }

            global::Microsoft.UI.Composition.ContainerVisual ContainerVisual_5()
            {
                var result = _c.CreateContainerVisual();
                result.Clip = _insetClip_0;
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                // Shifts this row down by 1200. The last row covers y 1200–1440, which ends
                // exactly at the reported Size height.
                result.TransformMatrix = new global::System.Numerics.Matrix4x4(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 1200f, 0f, 1f);
                result.Children.InsertAtTop(ShapeVisual_5());
                StartProgressBoundAnimation(result, "Opacity", OpacityScalarAnimation_1_to_1_5(), _rootProgress);
                return result;
            }

            /// <summary>
            /// Assembles the whole tree. Child methods run in a fixed order that fills the cached
            /// fields before anything reads them.
            /// </summary>
            global::Microsoft.UI.Composition.ContainerVisual Root()
            {
                // _root is assigned before any child is built, because RootProgress, called inside
                // ContainerVisual_0, passes _root as its reference parameter.
                var result = _root = _c.CreateContainerVisual();
                var propertySet = result.Properties;
                // Every row's controller reads this property. At its initial value of 0, each
                // opacity is at its first keyframe value of 1.
                propertySet.InsertScalar("Progress", 0f);
                var children = result.Children;
                // InsertAtTop puts each later child above the earlier ones. The background goes in
                // first so it ends up underneath all six rows.
                children.InsertAtTop(SpriteVisual_0());
                children.InsertAtTop(ContainerVisual_0());
                children.InsertAtTop(ContainerVisual_1());
                children.InsertAtTop(ContainerVisual_2());
                children.InsertAtTop(ContainerVisual_3());
                children.InsertAtTop(ContainerVisual_4());
                children.InsertAtTop(ContainerVisual_5());
                return result;
            }

            global::Microsoft.UI.Composition.CubicBezierEasingFunction CubicBezierEasingFunction_0()
            {
                // Control points (0.333, 0) and (0.667, 1) give a symmetric ease-in-out curve
                // between keyframes.
                return _cubicBezierEasingFunction_0 = _c.CreateCubicBezierEasingFunction(new global::System.Numerics.Vector2(0.333f, 0f), new global::System.Numerics.Vector2(0.667f, 1f));
            }

            global::Microsoft.UI.Composition.ExpressionAnimation RootProgress()
            {
                // Evaluates to the root property set's Progress scalar each frame.
                var result = _rootProgress = _c.CreateExpressionAnimation("_.Progress");
                result.SetReferenceParameter("_", _root);
                return result;
            }

            global::Microsoft.UI.Composition.InsetClip InsetClip_0()
            {
                // Stored in the field so rows 1 to 5 can assign the same clip.
                return _insetClip_0 = _c.CreateInsetClip();
            }

            /// <summary>
            /// Row 0's opacity holds at 1 until frame 15, eases to 0.5 by frame 32, and eases back
            /// to 1 by frame 51. It then stays at 1 until frame 89. At progress 0.5 (frame 44.5) it
            /// is partway back up.
            /// </summary>
            global::Microsoft.UI.Composition.ScalarKeyFrameAnimation OpacityScalarAnimation_1_to_1_0()
            {
                // This call creates and caches the step-then-hold function that the other rows
                // reuse.
                var result = CreateScalarKeyFrameAnimation(0f, 1f, StepThenHoldEasingFunction());
                result.InsertKeyFrame(15f / 89f, 1f, HoldThenStepEasingFunction());
                // This call creates the cubic easing function. The next keyframe reads the cached
                // field, so these two lines cannot swap order.
                result.InsertKeyFrame(32f / 89f, 0.5f, CubicBezierEasingFunction_0());
                result.InsertKeyFrame(51f / 89f, 1f, _cubicBezierEasingFunction_0);
                return result;
            }

            global::Microsoft.UI.Composition.ScalarKeyFrameAnimation OpacityScalarAnimation_1_to_1_1()
            {
                // Row 1 runs the same shape of animation with every key point delayed by 2 to 3
                // frames: the dim starts at 17/89 and full opacity returns at 53/89.
                var result = CreateScalarKeyFrameAnimation(0f, 1f, _stepThenHoldEasingFunction);
                result.InsertKeyFrame(17f / 89f, 1f, _holdThenStepEasingFunction);
                result.InsertKeyFrame(35f / 89f, 0.5f, _cubicBezierEasingFunction_0);
                result.InsertKeyFrame(53f / 89f, 1f, _cubicBezierEasingFunction_0);
                return result;
            }

            global::Microsoft.UI.Composition.ScalarKeyFrameAnimation OpacityScalarAnimation_1_to_1_2()
            {
                var result = CreateScalarKeyFrameAnimation(0f, 1f, _stepThenHoldEasingFunction);
                result.InsertKeyFrame(19f / 89f, 1f, _holdThenStepEasingFunction);
                result.InsertKeyFrame(37f / 89f, 0.5f, _cubicBezierEasingFunction_0);
                result.InsertKeyFrame(56f / 89f, 1f, _cubicBezierEasingFunction_0);
                return result;
            }

            global::Microsoft.UI.Composition.ScalarKeyFrameAnimation OpacityScalarAnimation_1_to_1_3()
            {
                // Row 3 starts dimming at frame 21, reaches 0.5 at frame 39, and is back to 1 at
                // frame 58.
                var result = CreateScalarKeyFrameAnimation(0f, 1f, _stepThenHoldEasingFunction);
                result.InsertKeyFrame(21f / 89f, 1f, _holdThenStepEasingFunction);
                result.InsertKeyFrame(39f / 89f, 0.5f, _cubicBezierEasingFunction_0);
                result.InsertKeyFrame(58f / 89f, 1f, _cubicBezierEasingFunction_0);
                return result;
            }

            global::Microsoft.UI.Composition.ScalarKeyFrameAnimation OpacityScalarAnimation_1_to_1_4()
            {
                var result = CreateScalarKeyFrameAnimation(0f, 1f, _stepThenHoldEasingFunction);
                result.InsertKeyFrame(23f / 89f, 1f, _holdThenStepEasingFunction);
                result.InsertKeyFrame(42f / 89f, 0.5f, _cubicBezierEasingFunction_0);
                result.InsertKeyFrame(61f / 89f, 1f, _cubicBezierEasingFunction_0);
                return result;
            }

            global::Microsoft.UI.Composition.ScalarKeyFrameAnimation OpacityScalarAnimation_1_to_1_5()
            {
                // Row 5 starts dimming last, at frame 25. It reaches 0.5 at frame 45 and recovers
                // at frame 65 (progress about 0.73), then holds at 1 until the end.
                var result = CreateScalarKeyFrameAnimation(0f, 1f, _stepThenHoldEasingFunction);
                result.InsertKeyFrame(25f / 89f, 1f, _holdThenStepEasingFunction);
                result.InsertKeyFrame(45f / 89f, 0.5f, _cubicBezierEasingFunction_0);
                result.InsertKeyFrame(65f / 89f, 1f, _cubicBezierEasingFunction_0);
                return result;
            }

            /// <summary>
            /// Holds the first row's four shapes at the row's full size. The shapes' placements do
            /// not overlap, so the order of Add only matters for the side effects of
            /// SpriteShape_00.
            /// </summary>
            global::Microsoft.UI.Composition.ShapeVisual ShapeVisual_0()
            {
                var result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                var shapes = result.Shapes;
                shapes.Add(SpriteShape_00());
                shapes.Add(SpriteShape_01());
                shapes.Add(SpriteShape_02());
                shapes.Add(SpriteShape_03());
                return result;
            }

            global::Microsoft.UI.Composition.ShapeVisual ShapeVisual_1()
            {
                var result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                var shapes = result.Shapes;
                shapes.Add(SpriteShape_04());
                shapes.Add(SpriteShape_05());
                shapes.Add(SpriteShape_06());
                shapes.Add(SpriteShape_07());
                return result;
            }

            global::Microsoft.UI.Composition.ShapeVisual ShapeVisual_2()
            {
                var result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                var shapes = result.Shapes;
                shapes.Add(SpriteShape_08());
                shapes.Add(SpriteShape_09());
                shapes.Add(SpriteShape_10());
                shapes.Add(SpriteShape_11());
                return result;
            }

            global::Microsoft.UI.Composition.ShapeVisual ShapeVisual_3()
            {
                var result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                var shapes = result.Shapes;
                shapes.Add(SpriteShape_12());
                shapes.Add(SpriteShape_13());
                shapes.Add(SpriteShape_14());
                shapes.Add(SpriteShape_15());
                return result;
            }

            global::Microsoft.UI.Composition.ShapeVisual ShapeVisual_4()
            {
                var result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                var shapes = result.Shapes;
                shapes.Add(SpriteShape_16());
                shapes.Add(SpriteShape_17());
                shapes.Add(SpriteShape_18());
                shapes.Add(SpriteShape_19());
                return result;
            }

            global::Microsoft.UI.Composition.ShapeVisual ShapeVisual_5()
            {
                var result = _c.CreateShapeVisual();
                result.Size = new global::System.Numerics.Vector2(1074f, 240f);
                var shapes = result.Shapes;
                shapes.Add(SpriteShape_20());
                shapes.Add(SpriteShape_21());
                shapes.Add(SpriteShape_22());
                shapes.Add(SpriteShape_23());
                return result;
            }

            /// <summary>
            /// Background fill for the whole animation, added at the bottom of the root.
            /// </summary>
            global::Microsoft.UI.Composition.SpriteVisual SpriteVisual_0()
            {
                var result = _c.CreateSpriteVisual();
                result.Size = new global::System.Numerics.Vector2(358f, 480f);
                // Scaling 358 × 480 by 3.03333 gives about 1086 × 1456. The offset of about
                // (−5.97, −8.0) means it covers roughly x −6 to 1080 and y −8 to 1448, slightly
                // past the 1074 × 1440 area on every side.
                result.TransformMatrix = new global::System.Numerics.Matrix4x4(3.03333f, 0f, 0f, 0f, 0f, 3.03333f, 0f, 0f, 0f, 0f, 0f, 0f, -5.9660645f, -7.9992065f, 0f, 1f);
                result.Brush = ColorBrush_DarkGray();
                return result;
            }

            /// <summary>
            /// Creates the step easing used on the keyframe at each row's dim start. The values on
            /// both sides of that interval are 1, so opacity stays at 1 there.
            /// </summary>
            global::Microsoft.UI.Composition.StepEasingFunction HoldThenStepEasingFunction()
            {
                var result = _holdThenStepEasingFunction = _c.CreateStepEasingFunction();
                result.IsFinalStepSingleFrame = true;
                return result;
            }

            /// <summary>
            /// Creates the step easing used on each row's first keyframe at progress 0.
            /// </summary>
            global::Microsoft.UI.Composition.StepEasingFunction StepThenHoldEasingFunction()
            {
                var result = _stepThenHoldEasingFunction = _c.CreateStepEasingFunction();
                result.IsInitialStepSingleFrame = true;
                return result;
            }

            /// <summary>
            /// The whole tree is ready when the constructor returns. Root() stores its result in
            /// _root, so the return value is not needed here.
            /// </summary>
            internal Listview_loading_Dark_AnimatedVisual(global::Microsoft.UI.Composition.Compositor compositor)
            {
                _c = compositor;
                _reusableExpressionAnimation = compositor.CreateExpressionAnimation();
                Root();
            }

            /// <summary>
            /// Exposes the root container. Callers animate the tree by writing its "Progress"
            /// scalar property.
            /// </summary>
            public global::Microsoft.UI.Composition.Visual RootVisual => _root;

            public global::System.TimeSpan Duration => global::System.TimeSpan.FromTicks(14833333L);

            /// <summary>
            /// Width of one row and height of six 240-unit rows: 6 × 240 = 1440.
            /// </summary>
            public global::System.Numerics.Vector2 Size => new global::System.Numerics.Vector2(1074f, 1440f);

            void global::System.IDisposable.Dispose()
            {
                // Disposes only the root container, guarded against a null field.
                _root?.Dispose();
            }
        }
    }
}

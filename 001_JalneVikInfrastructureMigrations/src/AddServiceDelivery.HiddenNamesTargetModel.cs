/*
 * Builds, for Entity Framework Core migrations, the model that the database should match once the
 * AddServiceDelivery migration has been applied. BuildTargetModel sets one model-wide annotation
 * and then registers entity types by name through a long run of Entity calls, each with its own
 * configuration delegate taken from AddServiceDelivery.A.grk. The names come from methods on
 * lc.ol, and many names are passed more than once, so later calls add to entity types that earlier
 * calls created. The code here only fills in a ModelBuilder and issues no database commands.
 */
#nullable disable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
#pragma warning disable CA1861

namespace JalneVik.Infrastructure.Migrations{
public partial class AddServiceDelivery : Migration{

/// <summary>
/// EF Core calls this through the migration's TargetModel property and passes in a new
/// ModelBuilder. The method returns nothing, so all of its work is left in that builder. Because
/// the override sits on the migration itself, the model it describes is fixed to this point in the
/// migration history rather than taken from the current context.
/// </summary>
protected override void BuildTargetModel(ModelBuilder modelBuilder){

// The annotation is set on the model itself before any entity type is added, so it applies to the
// whole model. Its name and its value are both fetched from lc.ol each time the method runs.
// Setting the same annotation name again would replace the stored value instead of adding a second
// entry.
modelBuilder.HasAnnotation(lc.ol.dA(), lc.ol.da());
modelBuilder.Entity(lc.ol.eS(), AddServiceDelivery.A.grk.gvv); modelBuilder.Entity(lc.ol.Gg(), AddServiceDelivery.A.grk.a); modelBuilder.Entity(lc.ol.GH(), AddServiceDelivery.A.grk.B);
modelBuilder.Entity(lc.ol.EJ(), AddServiceDelivery.A.grk.b); modelBuilder.Entity(lc.ol.fK(), AddServiceDelivery.A.grk.C); modelBuilder.Entity(lc.ol.dB(), AddServiceDelivery.A.grk.c);
modelBuilder.Entity(lc.ol.@do(), AddServiceDelivery.A.grk.D); modelBuilder.Entity(lc.ol.ex(), AddServiceDelivery.A.grk.d); modelBuilder.Entity(lc.ol.fY(), AddServiceDelivery.A.grk.E);
modelBuilder.Entity(lc.ol.Fl(), AddServiceDelivery.A.grk.e); modelBuilder.Entity(lc.ol.db(), AddServiceDelivery.A.grk.F); modelBuilder.Entity(lc.ol.Fd(), AddServiceDelivery.A.grk.f);
modelBuilder.Entity(lc.ol.dC(), AddServiceDelivery.A.grk.G); modelBuilder.Entity(lc.ol.Fv(), AddServiceDelivery.A.grk.g);
modelBuilder.Entity(lc.ol.es(), AddServiceDelivery.A.grk.H); modelBuilder.Entity(lc.ol.FW(), AddServiceDelivery.A.grk.h);
modelBuilder.Entity(lc.ol.dc(), AddServiceDelivery.A.grk.I); modelBuilder.Entity(lc.ol.FN(), AddServiceDelivery.A.grk.i);
modelBuilder.Entity(lc.ol.dD(), AddServiceDelivery.A.grk.J); modelBuilder.Entity(lc.ol.dd(), AddServiceDelivery.A.grk.j);
modelBuilder.Entity(lc.ol.Fz(), AddServiceDelivery.A.grk.K); modelBuilder.Entity(lc.ol.fA(), AddServiceDelivery.A.grk.k);
modelBuilder.Entity(lc.ol.dx(), AddServiceDelivery.A.grk.L); modelBuilder.Entity(lc.ol.dY(), AddServiceDelivery.A.grk.l);
modelBuilder.Entity(lc.ol.Ex(), AddServiceDelivery.A.grk.M); modelBuilder.Entity(lc.ol.FT(), AddServiceDelivery.A.grk.m);
modelBuilder.Entity(lc.ol.eL(), AddServiceDelivery.A.grk.N); modelBuilder.Entity(lc.ol.dE(), AddServiceDelivery.A.grk.n);
modelBuilder.Entity(lc.ol.de(), AddServiceDelivery.A.grk.O); modelBuilder.Entity(lc.ol.fk(), AddServiceDelivery.A.grk.o);
// Every call passes a different member of AddServiceDelivery.A.grk. So the delegate, not the name,
// decides what a call configures, and two calls with the same name can set up different parts of
// one type.
modelBuilder.Entity(lc.ol.fL(), AddServiceDelivery.A.grk.P); modelBuilder.Entity(lc.ol.dF(), AddServiceDelivery.A.grk.p);
modelBuilder.Entity(lc.ol.fv(), AddServiceDelivery.A.grk.Q); modelBuilder.Entity(lc.ol.df(), AddServiceDelivery.A.grk.q);
modelBuilder.Entity(lc.ol.dG(), AddServiceDelivery.A.grk.R); modelBuilder.Entity(lc.ol.EQ(), AddServiceDelivery.A.grk.r);
modelBuilder.Entity(lc.ol.dg(), AddServiceDelivery.A.grk.S); modelBuilder.Entity(lc.ol.dH(), AddServiceDelivery.A.grk.s);
modelBuilder.Entity(lc.ol.Gh(), AddServiceDelivery.A.grk.T); modelBuilder.Entity(lc.ol.Gt(), AddServiceDelivery.A.grk.t);
modelBuilder.Entity(lc.ol.GU(), AddServiceDelivery.A.grk.U); modelBuilder.Entity(lc.ol.Gu(), AddServiceDelivery.A.grk.u);
modelBuilder.Entity(lc.ol.GV(), AddServiceDelivery.A.grk.V); modelBuilder.Entity(lc.ol.Gz(), AddServiceDelivery.A.grk.v);
modelBuilder.Entity(lc.ol.GI(), AddServiceDelivery.A.grk.W); modelBuilder.Entity(lc.ol.gA(), AddServiceDelivery.A.grk.w);
modelBuilder.Entity(lc.ol.dh(), AddServiceDelivery.A.grk.X); modelBuilder.Entity(lc.ol.fl(), AddServiceDelivery.A.grk.x);
modelBuilder.Entity(lc.ol.Fp(), AddServiceDelivery.A.grk.Y); modelBuilder.Entity(lc.ol.FQ(), AddServiceDelivery.A.grk.y);
modelBuilder.Entity(lc.ol.dI(), AddServiceDelivery.A.grk.Z); modelBuilder.Entity(lc.ol.di(), AddServiceDelivery.A.grk.z);
modelBuilder.Entity(lc.ol.FE(), AddServiceDelivery.A.grk.aA); modelBuilder.Entity(lc.ol.dV(), AddServiceDelivery.A.grk.aa);
modelBuilder.Entity(lc.ol.dJ(), AddServiceDelivery.A.grk.aB); modelBuilder.Entity(lc.ol.dj(), AddServiceDelivery.A.grk.ab);
// The second call on this line begins a second run that goes back over names the first run already
// added, in mostly the same order. Entity returns the existing type for a known name, so these
// delegates extend that type's configuration rather than starting a new type.
modelBuilder.Entity(lc.ol.Gi(), AddServiceDelivery.A.grk.aC); modelBuilder.Entity(lc.ol.eS(), AddServiceDelivery.A.grk.ac);
modelBuilder.Entity(lc.ol.Gg(), AddServiceDelivery.A.grk.aD); modelBuilder.Entity(lc.ol.dB(), AddServiceDelivery.A.grk.ad);
modelBuilder.Entity(lc.ol.@do(), AddServiceDelivery.A.grk.aE); modelBuilder.Entity(lc.ol.ex(), AddServiceDelivery.A.grk.ae);
modelBuilder.Entity(lc.ol.fY(), AddServiceDelivery.A.grk.aF); modelBuilder.Entity(lc.ol.Fd(), AddServiceDelivery.A.grk.af);
modelBuilder.Entity(lc.ol.dC(), AddServiceDelivery.A.grk.aG); modelBuilder.Entity(lc.ol.Fv(), AddServiceDelivery.A.grk.ag);
modelBuilder.Entity(lc.ol.dc(), AddServiceDelivery.A.grk.aH); modelBuilder.Entity(lc.ol.FN(), AddServiceDelivery.A.grk.ah);
modelBuilder.Entity(lc.ol.dD(), AddServiceDelivery.A.grk.aI); modelBuilder.Entity(lc.ol.dd(), AddServiceDelivery.A.grk.ai);
modelBuilder.Entity(lc.ol.fA(), AddServiceDelivery.A.grk.aJ); modelBuilder.Entity(lc.ol.dx(), AddServiceDelivery.A.grk.aj);
modelBuilder.Entity(lc.ol.Ex(), AddServiceDelivery.A.grk.aK); modelBuilder.Entity(lc.ol.dE(), AddServiceDelivery.A.grk.ak);
modelBuilder.Entity(lc.ol.de(), AddServiceDelivery.A.grk.aL); modelBuilder.Entity(lc.ol.fL(), AddServiceDelivery.A.grk.al);
modelBuilder.Entity(lc.ol.dF(), AddServiceDelivery.A.grk.aM); modelBuilder.Entity(lc.ol.fv(), AddServiceDelivery.A.grk.am);
modelBuilder.Entity(lc.ol.df(), AddServiceDelivery.A.grk.aN); modelBuilder.Entity(lc.ol.dG(), AddServiceDelivery.A.grk.an);
modelBuilder.Entity(lc.ol.EQ(), AddServiceDelivery.A.grk.aO); modelBuilder.Entity(lc.ol.dg(), AddServiceDelivery.A.grk.ao);
modelBuilder.Entity(lc.ol.dH(), AddServiceDelivery.A.grk.aP); modelBuilder.Entity(lc.ol.Gh(), AddServiceDelivery.A.grk.ap);
modelBuilder.Entity(lc.ol.Gt(), AddServiceDelivery.A.grk.aQ); modelBuilder.Entity(lc.ol.GU(), AddServiceDelivery.A.grk.aq);
modelBuilder.Entity(lc.ol.Gu(), AddServiceDelivery.A.grk.aR); modelBuilder.Entity(lc.ol.GV(), AddServiceDelivery.A.grk.ar);
modelBuilder.Entity(lc.ol.Gz(), AddServiceDelivery.A.grk.aS); modelBuilder.Entity(lc.ol.gA(), AddServiceDelivery.A.grk.@as);
modelBuilder.Entity(lc.ol.FQ(), AddServiceDelivery.A.grk.aT); modelBuilder.Entity(lc.ol.dI(), AddServiceDelivery.A.grk.at);
modelBuilder.Entity(lc.ol.FE(), AddServiceDelivery.A.grk.aU); modelBuilder.Entity(lc.ol.dV(), AddServiceDelivery.A.grk.au);
// The second call here starts a third, shorter run over a subset of names from the first run. Like
// the second run, it adds to entity types that already exist.
modelBuilder.Entity(lc.ol.dJ(), AddServiceDelivery.A.grk.aV); modelBuilder.Entity(lc.ol.GH(), AddServiceDelivery.A.grk.av);
modelBuilder.Entity(lc.ol.dB(), AddServiceDelivery.A.grk.aW); modelBuilder.Entity(lc.ol.ex(), AddServiceDelivery.A.grk.aw);
modelBuilder.Entity(lc.ol.db(), AddServiceDelivery.A.grk.aX); modelBuilder.Entity(lc.ol.FW(), AddServiceDelivery.A.grk.ax);
modelBuilder.Entity(lc.ol.dc(), AddServiceDelivery.A.grk.aY); modelBuilder.Entity(lc.ol.Fz(), AddServiceDelivery.A.grk.ay);
modelBuilder.Entity(lc.ol.dE(), AddServiceDelivery.A.grk.aZ); modelBuilder.Entity(lc.ol.dG(), AddServiceDelivery.A.grk.az);
modelBuilder.Entity(lc.ol.Gh(), AddServiceDelivery.A.grk.BA); modelBuilder.Entity(lc.ol.Gt(), AddServiceDelivery.A.grk.Ba);
modelBuilder.Entity(lc.ol.fl(), AddServiceDelivery.A.grk.BB); modelBuilder.Entity(lc.ol.Fp(), AddServiceDelivery.A.grk.Bb);
// This call ends the third run. No finalising step follows, because the caller reads the model
// from the builder after this method returns.
modelBuilder.Entity(lc.ol.di(), AddServiceDelivery.A.grk.BC); modelBuilder.Entity(lc.ol.dj(), AddServiceDelivery.A.grk.Bc);
}
}
}
